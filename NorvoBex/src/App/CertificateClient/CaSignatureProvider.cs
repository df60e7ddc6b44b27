/*
 * Wraps a COM certificate control, created from a CLSID, behind the CommonCA overrides. It loads
 * the certificate, reads its fields, signs, checks PINs, encrypts and decrypts an SK, verifies
 * signatures, and builds script and markup for the client page. Most members create the control on
 * demand with CAInit and load the certificate with CertInit when certControl is null, then call
 * the control's members by name through reflection. The certificate content and the PIN cache are
 * shared fields: VerifyPin fills the cache, and CertInit clears it when the key now holds a
 * different certificate. CheckUserPin and GetDeviceNum build their own control and null
 * certControl in finally, so the next call creates it again.
 */
using System;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.SessionState;
using System.Data;
using System.Text;
using System.Reflection;
using System.Xml.XPath;
using System.Windows.Forms;
using System.IO;
using System.Configuration;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using NorvoBex;
using PinDialogs;
namespace App.CertificateClient
{
	/// <summary>
	/// All control calls go through Type.InvokeMember with member names read from the string table,
	/// so a renamed or missing entry only fails at run time. Each call raises an exception that the
	/// calling method's catch block logs.
	/// </summary>
	internal class CaSignatureProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// 系统非属性变量
		/// </summary>
		private System.Object certControl;    //调用证书控件的COM类
		/// <summary>
		/// Filled by CertInit and GetDeviceNum. Each field getter passes it back to the control,
		/// and GetCertConext returns it as it is.
		/// </summary>
		private string certContent;           //证书内容
		/// <summary>
		/// Written only by the default branch of GetEncryptSK, which then encrypts with it.
		/// </summary>
		private string encryptCertContent;    //证书明文信息
		/// <summary>
		/// Set to true only by VerifyPin after a successful check. Reset by CertInit when the
		/// loaded certificate differs from verifiedCertContent. While true, SignData and
		/// GetDecryptSK skip the PIN step entirely.
		/// </summary>
		private bool pinVerified = false;     //是否验证pin码成功
		/// <summary>
		/// Snapshot of certContent taken when a PIN last succeeded. CertInit compares against it to
		/// tell whether the key in use has changed since then.
		/// </summary>
		private string verifiedCertContent;   //已经成功验证口令证书的内容      
		/// <summary>
		/// Reused by VerifyPin in place of the dialog while it is non-empty. It is cleared together
		/// with pinVerified when CertInit sees a different certificate.
		/// </summary>
		private string verifiedPin;           //已经成功验证的口令  
		/// <summary>
		/// GetProgID returns this array itself rather than a copy, so a caller that changes an
		/// element changes what later calls see.
		/// </summary>
		private string[] progIds;             //控件ProgID
		
		/// <summary>
		/// 初始化加载
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public CaSignatureProvider() 
		{
            //<API注释>
            //初始化方法
            //</API注释>
            RuntimeSupport.Bootstrap.Initialize();

			// Empty strings rather than null keep the string comparison in CertInit and the
			// IsNullOrEmpty checks working before any certificate or PIN has been seen.
			certContent = "";
            encryptCertContent = "";
            verifiedCertContent = "";
            verifiedPin = "";
            progIds = new string[] { "", "" };//初始化默认ProgID
          
		}          
        /// <summary>
        /// 获取CA类型标志
        /// </summary>
        /// <returns>类型定义:讯安为227</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            //<API注释>
            //获取CA类型标志。
            //一般格式
            //  C# return (int)CA类型定义。
            //  VB %%VFuncion%%=CA类型定义。
            //说明 0=其它/授权插件使用;8=短信开通用;5=CA硬件--单个序列化;2=CA硬件--操作标志驱动;1=CA单点登录;4=CA互信单向登录双向签名;3=CA硬件--直接获取证书方式;
            //</API注释>
            return 227;
        }

        /// <summary>
        /// 获取证书控连的COM ProgID
        /// </summary>
        /// <returns>ProgID</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override System.String[] GetProgID()
        {
            //<API注释>
            //获取证书中间件的COM ProgID
            //一般格式
            //  C# return "证书中间件progid";
            //  VB %%Function%%="证书中间件progid"
            //说明。
            //不一定是ProgID;可以是其它标志组合;在JS可以通过调用工具类提供的GetProgID()方法响对应JS方法设置响应的ProgId。
            //建议使用;号隔开代码。目前智能创建设置是以;作为拆分。结合GetEpOcxHtml使用。返回组织默认是ProgID 
            //</API注释>
            return progIds;
        }

        /// <summary>
        /// 初始化控件
        /// </summary>
        /// <param name="d">0为用户私钥证书1为用户公钥证书2为用户公钥加密证书3为用户私钥加密证书</param>
        /// <returns>成功返回1；失败返回0</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
        {
            //<API注释>
            //实例化证书。
            //一般格式。
            //  C# return CAInit();	
            //  VB %%Function%%=CAInit 	
            //说明。
            //支持多证书需要在这里初始化。
            //一般使用定义在Server层的certControl等参数。　
            //</API注释>
            try
            {
                // Type.GetTypeFromCLSID returns a COM type even for an unregistered CLSID. A
                // missing control therefore surfaces as an exception from
                // Activator.CreateInstance, which lands in the catch and yields 0.
                Type tOcx = Type.GetTypeFromCLSID(new Guid(ResourceHost.StringTable.GetString(4379222)));//讯安插件
                certControl = Activator.CreateInstance(tOcx);
                return 1;
            }
            catch (Exception exception)
            {
                // Getters call CAInit without checking its result. After a failure certControl
                // stays null, and their next reflective call throws into their own catch.
                ShowLog(ResourceHost.StringTable.GetString(4379298) + exception.Message + Environment.NewLine + ResourceHost.StringTable.GetString(4379332) + exception.StackTrace);
                return 0;
            }
            finally
            {
            }
        }

        /// <summary>
        /// 控件关闭
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {            //<API注释>
            //释放证书类，比如可以 certControl = null;
            //</API注释>
            certControl = null;
        }

        /// <summary>
        /// 加载用户公钥证书
        /// </summary>
        /// <param name="d">参数1预留参数</param>
        /// <param name="e">参数2预留参数</param>
        /// <param name="f">参数3预留参数</param>
        /// <returns>成功返回1；失败返回0</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int d, string e, string f)
        {
            //<API注释>
            //初始化当前证书信息。
            //一般格式。
            //  C# return CertInit();	
            //  VB %%Function%%=CertInit 	
            //说明。
            //</API注释>
            try
            {
                // Reads the certificate with the arguments 1 and "". GetCertEncrypt passes 2
                // instead, and the default branch of GetEncryptSK passes 2 and true. Parameters d,
                // e and f are not used.
                certContent = certControl.GetType().InvokeMember(ResourceHost.StringTable.GetString(4379362), BindingFlags.InvokeMethod, null, certControl, new Object[] { 1, "" }).ToString();//方法1证书entity
                if (String.IsNullOrEmpty(certContent))
                {
                    // An empty read leaves certContent empty and does not touch the PIN cache, so
                    // a previously verified PIN survives the failed read.
                    return 0;
                }
                // Example: a PIN was verified while certificate A was loaded, so
                // verifiedCertContent is A. A different key now yields B, so the cache is cleared
                // and the next SignData or GetDecryptSK prompts again. If the same key yields A,
                // the cache is kept.
                if (certContent != verifiedCertContent)
                {
                    pinVerified = false;
                    verifiedPin = "";
                }
                return 1;
            }
            catch (Exception exception)
            {
                ShowLog(ResourceHost.StringTable.GetString(4379398) + exception.Message + Environment.NewLine + ResourceHost.StringTable.GetString(4379332) + exception.StackTrace);
                return 0;
            }
            finally
            {
            }
        }

        /// <summary>
        /// 证书序列号
        /// </summary>
        /// <returns>证书序列号</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertSN()
        {
            //<API注释>
            //获取证书序列号。
            //一般格式。
            //  C# return 证书序列号;
            //  VB %%Function%%=证书序列号
            //说明。 
            //证书序列号可以使用JS工具类提供的responeInJs获取。
            //证书的一些属性信息可通过JS直接获取。
            //</API注释>
            try
            {
                // Runs CAInit then CertInit only when no control exists. An existing control keeps
                // the certContent from the last CertInit, which is not reread here.
                if (certControl == null)
                {
                    CAInit(0);
                    CertInit(0, "", "");
                }
                // The same control member is called by each field getter with certContent and an
                // integer selector. Only the selector (2 here, 49, 54 and 5 in the next getters)
                // and the log prefix differ between them.
                return certControl.GetType().InvokeMember(ResourceHost.StringTable.GetString(4379432), BindingFlags.InvokeMethod, null, certControl, new Object[] { certContent, 2 }).ToString();
            }
            catch (Exception exception)
            {
                ShowLog(ResourceHost.StringTable.GetString(4379468) + exception.Message + Environment.NewLine + ResourceHost.StringTable.GetString(4379332) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取当前证书拥有者单位
        /// </summary>
        /// <returns>当前证书拥有者单位</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            // Same lazy setup and single control call as GetCertSN, with selector 49. Any failure
            // is logged and turned into an empty string.
            try
            {
                if (certControl == null)
                {
                    CAInit(0);
                    CertInit(0, "", "");
                }
                // certContent is empty if CertInit read nothing, and that empty string is still
                // passed to the control.
                return certControl.GetType().InvokeMember(ResourceHost.StringTable.GetString(4379432), BindingFlags.InvokeMethod, null, certControl, new Object[] { certContent, 49 }).ToString();
            }
            catch (Exception exception)
            {
                ShowLog(ResourceHost.StringTable.GetString(4379506) + exception.Message + Environment.NewLine + ResourceHost.StringTable.GetString(4379332) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取当前证书有限期
        /// </summary>
        /// <returns>当前证书有限期</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            // Same pattern as GetCertSN with selector 54. Errors are logged and return an empty
            // string.
            try
            {
                if (certControl == null)
                {
                    CAInit(0);
                    CertInit(0, "", "");
                }
                return certControl.GetType().InvokeMember(ResourceHost.StringTable.GetString(4379432), BindingFlags.InvokeMethod, null, certControl, new Object[] { certContent, 54 }).ToString();
            }
            catch (Exception exception)
            {
                ShowLog(ResourceHost.StringTable.GetString(4379546) + exception.Message + Environment.NewLine + ResourceHost.StringTable.GetString(4379332) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书DN
        /// </summary>
        /// <param name="d">预留参数</param>
        /// <returns>证书DN</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string d)
        {
            // Same pattern as GetCertSN with selector 5. The parameter d is not used.
            try
            {
                if (certControl == null)
                {
                    CAInit(0);
                    CertInit(0, "", "");
                }
                return certControl.GetType().InvokeMember(ResourceHost.StringTable.GetString(4379432), BindingFlags.InvokeMethod, null, certControl, new Object[] { certContent, 5 }).ToString();
            }
            catch (Exception exception)
            {
                ShowLog(ResourceHost.StringTable.GetString(4379588) + exception.Message + Environment.NewLine + ResourceHost.StringTable.GetString(4379332) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取CA证书内容
        /// </summary>
        /// <returns>获取Base64证书字符串内容</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            //<API注释>
            //获取证书CERT内容。
            //CA-Server方法。
            //一般格式。
            //  C# return 证书CERT内容;
            //  VB %%Function%%=证书CERT内容
            //说明。 
            //一般加载缓存中的证书信息。
            //JS调用时是直接从证书控件返回。
            //</API注释>
            try
            {
                // The only control work here is the lazy setup. After that, the cached field is
                // returned without asking the control again.
                if (certControl == null)
                {
                    CAInit(0);
                    CertInit(0, "", "");
                }
                // Holds an empty string when CertInit read nothing or failed, and the same empty
                // string when CAInit failed, since CertInit then throws and is caught there.
                return certContent;
            }
            catch (Exception exception)
            {
                ShowLog(ResourceHost.StringTable.GetString(4379630) + exception.Message + Environment.NewLine + ResourceHost.StringTable.GetString(4379332) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 拖安签名算法
        /// </summary>
        /// <param name="d">参数1预留参数</param>
        /// <param name="e">参数2预留参数</param>
        /// <returns>签名结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string d, short e)
        {
            //<API注释>
            //签名挂章。
            //一般格式。
            //  C# return 签名挂章;
            //  VB %%Function%%=签名挂章
            //说明。 
            //</API注释>
            try
            {
                // When the control had to be created, CertInit runs here and again on the next
                // line. Running it twice is harmless because both runs read the same key.
                if (certControl == null)
                {
                    CAInit(0);
                    CertInit(0, "", "");
                }
                // Always rereads the certificate, even for an existing control, so a swapped key
                // clears the PIN cache before the check below.
                CertInit(0, "", "");
                // The || short-circuits, so VerifyPin, and with it any dialog, runs only while no
                // PIN is cached as verified.
                if (pinVerified || VerifyPin())
                {

                    // The certificate is read again from the key right before signing, but the
                    // result is discarded. The PIN-cache comparison was already refreshed by the
                    // CertInit call above.
                    certControl.GetType().InvokeMember(ResourceHost.StringTable.GetString(4379362), BindingFlags.InvokeMethod, null, certControl, new object[2]
                    {
                        1,
                        ""
                    }).ToString();
                    // Signs d with the control's signing member. The parameter e is not passed on,
                    // and the return value is the control's result converted to a string.
                    return certControl.GetType().InvokeMember(ResourceHost.StringTable.GetString(8220), BindingFlags.InvokeMethod, null, certControl, new object[1] { d }).ToString();
                }
                // Reached when VerifyPin fails. VerifyPin has already shown its message box, and
                // this adds a log entry and returns an empty string.
                ShowLog(ResourceHost.StringTable.GetString(4379674));
                return "";
            }
            catch (Exception exception)
            {
                // The log includes the input d after the stack trace, which ties a failure to the
                // data that was being signed.
                ShowLog(ResourceHost.StringTable.GetString(4379704) + exception.Message + Environment.NewLine + ResourceHost.StringTable.GetString(4379332) + exception.StackTrace + ResourceHost.StringTable.GetString(266544) + d);
                return "";
            }
        }
        /// <summary>
        /// 验证口令
        /// </summary>
        /// <returns>验证口令是否成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool VerifyPin()
        {
            // Starts from a string-table value. If no PIN is obtained, the control is never called
            // and this initial value is what gets compared below.
            string verifyResult = ResourceHost.StringTable.GetString(87016);
            string pin = "";
            // A non-empty cached PIN is tried silently. Only with no cached PIN does the modal
            // dialog appear, and GetPin is read after it closes.
            if (String.IsNullOrEmpty(verifiedPin))
            {
                PinEntryDialog pinDialog = new PinEntryDialog();
                pinDialog.ShowDialog();
                pin = pinDialog.GetPin();
            }
            else
            {
                pin = verifiedPin;
            }
            // An empty PIN, for example from a dialog closed without input, skips the control
            // call.
            if (!String.IsNullOrEmpty(pin))
            {
                // Only checks the PIN. The second argument is always an empty string.
                verifyResult = certControl.GetType().InvokeMember(ResourceHost.StringTable.GetString(4379732), BindingFlags.InvokeMethod, null, certControl, new object[]{pin,""}).ToString();
            }
            // Success is recognised by an exact, case-sensitive match with string-table entry
            // 70514.
            if (ResourceHost.StringTable.GetString(70514).Equals(verifyResult))
            {
                // Caches the PIN and records which certificate it was verified against, so
                // CertInit can drop the cache when the key changes.
                pinVerified = true;
                verifiedPin = pin;
                verifiedCertContent = certContent;
                return true;
            }
            // On failure no field changes. A cached PIN that was just rejected stays in
            // verifiedPin and is tried again on the next call.
            MessageBox.Show(ResourceHost.StringTable.GetString(4379750));
            return false;
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="d">参数1预留参数</param>
        /// <param name="e">参数2预留参数</param>
        /// <param name="f">参数3预留参数</param>
        /// <param name="i">参数4预留参数</param>
        /// <param name="o">参数5预留参数</param>
        /// <param name="p">参数6预留参数</param>
        /// <param name="r">参数7预留参数</param>
        /// <returns>签名验证结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string d, string e, string f, short i, string o, short p, short r)
        {
            //<API注释>
            //服务端签名验签方法。
            //一般格式。
            //  C# return 签名验签结果;
            //  VB %%Function%%=签名验签结果
            //说明。 
            //</API注释>
            try
            {
                // Lazy setup as in the getters. The control call below does not use certContent.
                if (certControl == null)
                {
                    CAInit(0);
                    CertInit(0, "", "");
                }
                // Passes the inputs in the order f, d, e. The short parameters i, p and r are not
                // used.
                string verifyResult = certControl.GetType().InvokeMember(ResourceHost.StringTable.GetString(4379780), BindingFlags.InvokeMethod, null, certControl, new object[] { f, d, e }).ToString();
                // A control result equal to entry 70514 is reported as entry 11968, and any other
                // result as entry 70514. VerifyLocally maps results the same way.
                if (ResourceHost.StringTable.GetString(70514).Equals(verifyResult))
                {
                    return ResourceHost.StringTable.GetString(11968);
                }
                return ResourceHost.StringTable.GetString(70514);
            }
            catch (Exception exception)
            {
                // Logs all three inputs before returning entry 70514, the same value as a
                // non-matching control result.
                ShowLog(ResourceHost.StringTable.GetString(4379808) + exception.Message + Environment.NewLine + ResourceHost.StringTable.GetString(4379332) + exception.StackTrace + ResourceHost.StringTable.GetString(266666) + d + ResourceHost.StringTable.GetString(266680) + e + ResourceHost.StringTable.GetString(266702) + f);
                return ResourceHost.StringTable.GetString(70514);
            }
        }

        /// <summary>
        /// 服务端验证签名
        /// </summary>
        /// <param name="d">参数1</param>
        /// <param name="e">参数2</param>
        /// <param name="f">参数3</param>
        /// <returns>验证签名是否成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string d, string e, string f)
        {
            //<API注释>
            //服务端验签方法。
            //一般格式。
            //  C# return 签名验签结果;
            //  VB %%Function%%=签名验签结果
            //说明。 
            //</API注释>
            object rsaControl = null;
            try
            {
                // An application setting overrides the web service URL. A missing or empty value
                // keeps the proxy's default URL.
                string serviceUrl = System.Configuration.ConfigurationManager.AppSettings[ResourceHost.StringTable.GetString(4379836)];

                // Verification runs in up to four stages: a certificate check, an SM2 service
                // check, a string service check, and finally a COM check. Each later stage runs
                // only if the one before it failed.
                NorvoBex.szcaService.SZCASafeServiceService service = new NorvoBex.szcaService.SZCASafeServiceService();
                if (!string.IsNullOrEmpty(serviceUrl))
                {
                    service.Url = serviceUrl;
                }
                // Any certificate-check result other than 1 stops verification at once with entry
                // 11968, and no signature is examined.
                if (service.szcaWSCertValidate(e) != 1)
                {
                    return ResourceHost.StringTable.GetString(11968);
                }
                // The service takes the arguments in the order e, f, d. Its reply is
                // Base64-decoded and counts as a pass only if it decodes to entry 11968. A pass
                // falls through to the final return.
                string validateResult = service.szcaWSSignatureValidateSM2(e, f, d);
                if (!ResourceHost.StringTable.GetString(11968).Equals(DecodeBase64(validateResult)))
                {
                    // Reached only when the SM2 reply did not decode to entry 11968. It retries
                    // with the service's string-validation method and the same arguments.
                    validateResult = service.szcaWSSignatureValidateString(e, f, d);
                    if (!ResourceHost.StringTable.GetString(11968).Equals(DecodeBase64(validateResult)))
                    {
                        //服务端验签方法SM2验签失败，试试服务端验签方法RSA验签
                        if (rsaControl == null)
                        {
                            // Creates a second COM control from its own CLSID, separate from
                            // certControl. It is used only in this fallback branch.
                            rsaControl = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(ResourceHost.StringTable.GetString(687656))));//讯安插件
                        }
                        string errorMessage = "";
                        // Calls the control with f, d and an empty string.
                        object rsaResult = rsaControl.GetType().InvokeMember(ResourceHost.StringTable.GetString(687732), BindingFlags.InvokeMethod, null, rsaControl, new object[] { f, d, errorMessage });
                        // All three conditions must hold: a non-null result, a result that
                        // converts to 1, and a true result from the inherited IsSignedBy for f and
                        // e. A non-numeric result makes Convert.ToInt32 throw, which ends in the
                        // catch.
                        if (rsaResult != null && Convert.ToInt32(rsaResult) == 1 && IsSignedBy(f, e))
                        {
                            return ResourceHost.StringTable.GetString(70514);
                        }
                        else
                        {
                            return ResourceHost.StringTable.GetString(11968);
                        }
                    }
                }

                // Reached when either service stage decoded to entry 11968.
                return ResourceHost.StringTable.GetString(70514);
            }
            catch (Exception exception)
            {
                // Failures here are written with WriteLog at Error level instead of ShowLog, and
                // are reported as entry 11968.
                WriteLog(CABase.LogLevel.Error, ResourceHost.StringTable.GetString(4379876) + exception.Message + Environment.NewLine + ResourceHost.StringTable.GetString(4379332) + exception.StackTrace);
                return ResourceHost.StringTable.GetString(11968);
            }
            finally
            {
                // Drops the fallback control reference on every exit path, including the early
                // returns.
                rsaControl = null;
            }
        }
        /// <summary>
        /// 本地验签
        /// </summary>
        /// <param name="d">验签签名的源码</param>
        /// <param name="e">验签时所需的证书PublicKey</param>
        /// <param name="f">签名值</param>
        /// <returns>本地验签结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string VerifyLocally(string d, string e, string f)
        {
            String verifyResult;
            // Creates the control directly instead of through CAInit and CertInit, so certContent
            // and the PIN cache are left unchanged.
            if (certControl == null)
            {
                Type tOcx = Type.GetTypeFromCLSID(new Guid(ResourceHost.StringTable.GetString(4379222)));//讯安插件
                certControl = Activator.CreateInstance(tOcx);
            }
            // Same member, argument order f, d, e and result mapping as DataVerify. There is no
            // try block, so exceptions reach the caller.
            verifyResult = certControl.GetType().InvokeMember(ResourceHost.StringTable.GetString(4379780), BindingFlags.InvokeMethod, null, certControl, new object[] { f, d, e }).ToString();
            if (ResourceHost.StringTable.GetString(70514).Equals(verifyResult))
            {
                return ResourceHost.StringTable.GetString(11968);
            }
            return ResourceHost.StringTable.GetString(70514);
        }

       
        /// <summary>
        /// BASE64字符串变成文本
        /// </summary>
        /// <param name="d">d参数</param>
        /// <returns>文本</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string DecodeBase64(string d)
        {
            try
            {
                // A null input makes FromBase64String throw ArgumentNullException, and malformed
                // Base64 throws FormatException. Both are caught and give an empty string.
                byte[] bytes = Convert.FromBase64String(d);
                return System.Text.Encoding.UTF8.GetString(bytes);
            }
            catch (Exception)
            {
                // An empty result never equals the success entry, so an undecodable service reply
                // counts as a failed stage in DataVerifyOnServer.
                return "";
            }
        }
  

        /// <summary>
        /// 获取加密证书的文本
        /// </summary>
        /// <returns>加密证书的文本</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            //<API注释>
            //获取加密证书的文本。因为目前默认采用双证书加解密；对于SM2等可能是需要的。
            //一般格式。
            //  C# return 加密证书文本;
            //  VB %%Function%%=加密证书文本
            //说明。 
            //</API注释>
            try
            {
                // A null control is created and the certificate reloaded first, as in the other
                // getters. If CAInit fails, the call throws and the method returns an empty string.
                if (certControl == null)
                {
                    CAInit(0);
                    CertInit(0, "", "");
                }
                // Reads with selector 2, where CertInit uses 1. The result is returned but not
                // stored in any field.
                return certControl.GetType().InvokeMember(ResourceHost.StringTable.GetString(4379362), BindingFlags.InvokeMethod, null, certControl, new object[] { 2, "" }).ToString();
            }
            catch (Exception exception)
            {
                ShowLog(ResourceHost.StringTable.GetString(4379910) + exception.Message + Environment.NewLine + ResourceHost.StringTable.GetString(4379332) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取加密SK
        /// </summary>
        /// <param name="d">参数1</param>
        /// <param name="e">参数2加密证书文件路径</param>
        /// <returns>加密后的字符串</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetEncryptSK(string d, string e)
        {
            //<API注释>
            //获取加密后SK。
            //一般格式。
            //  C# return 加密后SK;
            //  VB %%Function%%=加密后SK
            //说明。 
            //ekey为空则不使用预送证书加密进行ekey加密传输。
            //</API注释>
            if (certControl == null)
            {
                // This setup sits outside any try block. Unlike the other members, an exception
                // here or in the certificate-type query propagates to the caller.
                CAInit(0);
                CertInit(0, "", "");
            }
            String encryptedSK = "";
            // Calls a parameterless control member to get the type of the loaded certificate.
            string certType = certControl.GetType().InvokeMember(ResourceHost.StringTable.GetString(4379954), BindingFlags.InvokeMethod, null, certControl, null).ToString();//证书类型
            // An application setting can hold the accepted types. If it is missing or empty, a
            // default list from the string table is used. Entries are separated by '@'.
            string certTypes = ConfigurationManager.AppSettings[ResourceHost.StringTable.GetString(4379994)];//全局参数不走加密
            if (String.IsNullOrEmpty(certTypes))
            {
                certTypes = ResourceHost.StringTable.GetString(4380024);
            }
            string[] certTypeList = certTypes.Split('@');
            // Stops at the first matching entry. Only when the last entry is checked without a
            // match does it show a message and return an empty string. Example: with list "A@B"
            // and type "B", index 0 misses but is not last, and index 1 matches and breaks. With
            // type "C", index 1 is last, so the method rejects.
            for (int index = 0; index < certTypeList.Length; index++)
            {
                if (certType == certTypeList[index])
                {
                    break;
                }
                if (certType != certTypeList[index] && index == certTypeList.Length - 1)//如果公钥密钥文件木有就归纳为数字证书
                {
                    MessageBox.Show(ResourceHost.StringTable.GetString(4380078));//请插入组织设定的数字证书进行登录。
                    return encryptedSK;
                }
            }

            // File.Exists returns false for null, empty or missing paths, and any of these goes to
            // the default branch.
            if (File.Exists(e))
            {
                ShowLog(ResourceHost.StringTable.GetString(4380132));//使用传入的文件加密
                // Reads the file as text and removes four fixed substrings taken from the string
                // table before the text is used as the encryption key.
                string publicKeyText = File.ReadAllText(e).Replace((ResourceHost.StringTable.GetString(88944)), "").Replace((ResourceHost.StringTable.GetString(89002)), ""); ;
                publicKeyText = publicKeyText.Replace(ResourceHost.StringTable.GetString(85696), "");
                publicKeyText = publicKeyText.Replace(ResourceHost.StringTable.GetString(85702), "");
                try
                {
                    // Encrypts d with the cleaned key text. Appending to an empty string just
                    // yields the control's result.
                    encryptedSK += certControl.GetType().InvokeMember(ResourceHost.StringTable.GetString(4380166), BindingFlags.InvokeMethod, null, certControl, new object[] { d, publicKeyText }).ToString();
                    return encryptedSK;
                }
                catch (Exception exception)
                {
                    ShowLog(ResourceHost.StringTable.GetString(4380206) + exception.Message + Environment.NewLine + ResourceHost.StringTable.GetString(4379332) + exception.StackTrace);
                    return "";
                }
            }
            else//没有传入预先准备好的文件，就使用默认方式来处理
            {
                ShowLog(ResourceHost.StringTable.GetString(4380242));//没有传入预先准备好的文件，就使用默认方式来处理
                try
                {
                    // Reads the certificate with 2 and true, unlike GetCertEncrypt's 2 and "". It
                    // keeps the result in encryptCertContent and then encrypts d with it.
                    encryptCertContent = certControl.GetType().InvokeMember(ResourceHost.StringTable.GetString(4379362), BindingFlags.InvokeMethod, null, certControl, new object[] { 2, true }).ToString();//方法1证书entity
                    encryptedSK += certControl.GetType().InvokeMember(ResourceHost.StringTable.GetString(4380166), BindingFlags.InvokeMethod, null, certControl, new object[] { d, encryptCertContent }).ToString();
                    return encryptedSK;
                }
                catch (Exception exception)
                {
                    ShowLog(ResourceHost.StringTable.GetString(4380276) + exception.Message + Environment.NewLine + ResourceHost.StringTable.GetString(4379332) + exception.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// 解密SK
        /// </summary>
        /// <param name="d">参数1证书解密SK</param>
        /// <returns>解密后的SK</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string d)
        {
            //<API注释>
            //获取解密后SK。
            //一般格式。
            //  C# return 解密后SK;
            //  VB %%Function%%=解密后SK
            //说明。 
            //可以使用文件并进行SM2的加密。
            //</API注释>
            try
            {
                // Lazy setup only. When the control already exists, CertInit is not called again,
                // so the PIN cache reflects the certificate from the last CertInit.
                if (certControl == null)
                {
                    CAInit(0);
                    CertInit(0, "", "");
                }
                // Same PIN gate as SignData. A cached verified PIN lets decryption run without a
                // prompt.
                if (pinVerified || VerifyPin())
                {
                    // Decrypts d with the control's member and returns the result as a string.
                    return certControl.GetType().InvokeMember(ResourceHost.StringTable.GetString(4380312), BindingFlags.InvokeMethod, null, certControl, new object[] { d }).ToString();
                }
                ShowLog(ResourceHost.StringTable.GetString(4379674));
                // PIN failure is logged with the same entry as in SignData and returns an empty
                // string.
                return "";
            }
            catch (Exception exception)
            {
                ShowLog(ResourceHost.StringTable.GetString(4380352) + exception.Message + Environment.NewLine + ResourceHost.StringTable.GetString(4379332) + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取CA相关的JS，类似分布式差异化除CA之外的引用。
        /// </summary>
        /// <returns>获取输出的JS</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Builds the script block from fixed string-table entries in a fixed order. The order
            // is the order of AppendLine calls, and each entry ends up on its own line.
            StringBuilder script = new StringBuilder();
            //<API注释>
            //获取CA相关的JS，类似分布式差异化除CA之外的引用。
            //需要单一写明　script等标记。
            //</API注释>       
            string resourceUrl = "";
            // Outside a web request there is no HttpContext, so resourceUrl stays empty and the
            // last line is built without a path.
            if (HttpContext.Current != null)
            {
                // The application path, then an entry, then the current millisecond (0 to 999).
                // The URL therefore varies between calls.
                resourceUrl = HttpContext.Current.Request.ApplicationPath + ResourceHost.StringTable.GetString(315200) + DateTime.Now.Millisecond;
            }
            script.AppendLine(ResourceHost.StringTable.GetString(4380384));
            script.AppendLine(ResourceHost.StringTable.GetString(4380546));
            script.AppendLine(ResourceHost.StringTable.GetString(4381034));
            script.AppendLine(ResourceHost.StringTable.GetString(4381420));
            script.AppendLine(ResourceHost.StringTable.GetString(4381824));
            script.AppendLine(ResourceHost.StringTable.GetString(4382118));
            script.AppendLine(ResourceHost.StringTable.GetString(4382514));
            script.AppendLine(ResourceHost.StringTable.GetString(4372908));
            script.AppendLine(ResourceHost.StringTable.GetString(4382898));

            script.AppendLine(ResourceHost.StringTable.GetString(4383274));
            script.AppendLine(ResourceHost.StringTable.GetString(692112));
            script.AppendLine(ResourceHost.StringTable.GetString(4383676));

            script.AppendLine(ResourceHost.StringTable.GetString(4384178));
            script.AppendLine(ResourceHost.StringTable.GetString(4384564));

            script.AppendLine(ResourceHost.StringTable.GetString(4385022));

            script.AppendLine(ResourceHost.StringTable.GetString(4385786));
            script.AppendLine(ResourceHost.StringTable.GetString(4386002));
            // resourceUrl is placed between two string-table entries to form the final line.
            script.AppendLine(ResourceHost.StringTable.GetString(4386238) + resourceUrl + ResourceHost.StringTable.GetString(4386388));//载入服务器JS动态函数
            return script;
        }

        /// <summary>
        /// 当通过网站下载证书控件后注释掉<object>和<excute>指令
        /// </summary>
        /// <returns>OccxHTML</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            //<API注释>
            //获取CA控件引用的OCCX，包括　object等引用
            //需要单一写明　object等标记。
            //</API注释>
            script.AppendLine(ResourceHost.StringTable.GetString(4386992));
            // Returns two string-table lines. The object markup lives entirely in those entries.
            script.AppendLine(ResourceHost.StringTable.GetString(4387208));
            return script;
        }

        /// <summary>
        /// 获取独立的控件类型AXD引用名称
        /// </summary>
        /// <returns>AXD引用名称</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String EpClientAxdName()
        {
            //<API注释>
            //如果使用axd装置加载模式，这里写axd到action的路径关系
            //使用Epctrl.axd或者　Epclass.axd 可以获得类比CA的加载效果。对于视频控制或者打印控制之类比较有用。
            //</API注释>
            string axdName = "";
            // An empty name means no axd loading path is offered.
            return axdName;
        }

        /// <summary>
        /// 获取跨域名的JS
        /// </summary>
        /// <returns>需跨域名的JS</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            //<API注释>
            //如果使用跨域功能获取的跨域访问函数
            //这样hash变量在OnGetParam只左侧登记本地变量能够得到传值。
            //</API注释>
            return new StringBuilder();
        }
        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns>【0：用户公钥证书】【2：用户公钥加密证书】</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            //<API注释>
            //申请证书时，指定证书属性：0：用户公钥证书, 2：用户公钥加密证书 
            //</API注释>
            return ResourceHost.StringTable.GetString(70508);
        }
        /// <summary>
        /// 返回pin码结果
        /// </summary>
        /// <returns>【1：PIN码正确】【0：PIN码错误】【2：未知异常错误】</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            // Results: 1 for a correct PIN, 0 for a wrong or empty one, and 2 for any exception.
            try
            {
                if (String.IsNullOrEmpty(pin))
                {
                    // An empty or null PIN returns 0 without creating a control.
                    return 0;
                }
                // Always creates a fresh control and reloads the certificate, even if one exists.
                // This CertInit can also clear the PIN cache if the key has changed.
                CAInit(0);
                CertInit(0, "", "");
                // Checks the PIN but never updates pinVerified or verifiedPin, so a correct PIN
                // here does not spare a later prompt in SignData.
                string verifyResult = certControl.GetType().InvokeMember(ResourceHost.StringTable.GetString(4379732), BindingFlags.InvokeMethod, null, certControl, new object[] { pin, "" }).ToString();  //只检验口令
                if (ResourceHost.StringTable.GetString(70514).Equals(verifyResult))
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception exception)
            {
                // Errors go to WriteLog at Error level, and the method returns 2 as the
                // unknown-error code.
                WriteLog(CABase.LogLevel.Error,ResourceHost.StringTable.GetString(1214184) + exception.Message + Environment.NewLine + ResourceHost.StringTable.GetString(1214218) + exception.StackTrace);
                return 2;
            }
            finally
            {
                // Always runs, even after the early return for an empty PIN. It nulls the control
                // so the next member creates it anew through CAInit.
                certControl = null;
            }
        }
        /// <summary>
        /// 获取签名标记的Field信息
        /// </summary>
        /// <returns>key=标记，default为默认值</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on each call, with three key/value pairs read from the
            // string table.
            Dictionary<string, string> signInfo = new Dictionary<string, string>();//跨应用程序记录变量信息保存标记信息。注意标记左右分前后台
            //<API注释>
            //前台：t_signname：记录前台的签名标识，t_sign:默认值，记录前台签名标志对应数据库的值
            //</API注释>
            signInfo.Add(ResourceHost.StringTable.GetString(294802), ResourceHost.StringTable.GetString(294814));
            // The first two pairs describe the front-end sign name and its default value. The next
            // pair after this one describes the back end.
            signInfo.Add(ResourceHost.StringTable.GetString(294826), ResourceHost.StringTable.GetString(1188450));

            //<API注释>
            //后台：S_signname：记录服务端返回后台签名标识，S_sign:默认值,记录后台签名标志对应数据库的值
            //</API注释>
            signInfo.Add(ResourceHost.StringTable.GetString(297650), ResourceHost.StringTable.GetString(1191758));
            // Dictionary.Add throws on duplicate keys, so the three key entries must stay
            // distinct.
            return signInfo;
        }

        /// <summary>
        /// 获取签章设备编号
        /// </summary>
        /// <returns> 返回证书唯一号</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            // Creates its own control instead of going through CAInit. It overwrites any existing
            // certControl and sets it back to null in finally.
            try
            {
                Type tOcx = Type.GetTypeFromCLSID(new Guid(ResourceHost.StringTable.GetString(4379222)));//讯安插件
                certControl = Activator.CreateInstance(tOcx);
                // A parameterless control member is called first. Its result is not used before
                // the certificate is read.
                certControl.GetType().InvokeMember(ResourceHost.StringTable.GetString(4387430), BindingFlags.InvokeMethod, null, certControl, null);
                // Sets certContent directly without the comparison CertInit makes, so the PIN
                // cache is not cleared even if the key has changed.
                certContent = certControl.GetType().InvokeMember(ResourceHost.StringTable.GetString(4379362), BindingFlags.InvokeMethod, null, certControl, new Object[] { 1, "" }).ToString();//方法1证书entity
                if (String.IsNullOrEmpty(certContent))
                {
                    // With no certificate on the key, the method returns an empty string before
                    // asking for the device number.
                    return "";
                }
                // An empty device number is also returned as an empty string, the same as a
                // failure.
                string deviceNum = certControl.GetType().InvokeMember(ResourceHost.StringTable.GetString(6014), BindingFlags.InvokeMethod, null, certControl, null).ToString();
                if (String.IsNullOrEmpty(deviceNum))
                {
                    return "";
                }
                return deviceNum;
            }
            catch (Exception exception)
            {
                // Logs at Error level and returns an empty string, so the caller cannot tell an
                // error from a missing certificate.
                WriteLog(CABase.LogLevel.Error,ResourceHost.StringTable.GetString(4387458) + exception.Message + Environment.NewLine + ResourceHost.StringTable.GetString(4387498) + exception.StackTrace);
                return "";
            }
            finally
            {
                // Clears the control on every exit, so later members run their lazy CAInit and
                // CertInit again.
                certControl = null;
            }
        }
        /// <summary>
        /// 判断是否需要进行环境检查操作
        /// </summary>
        /// <returns>环境检查 默认为True</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            //<API注释>
            //有些用于权限提示解决，CA需要获取证书的地方tracert检测得到阻止。
            //office的恶意文档检测UDOC打开时也可能需要进行整个环境检测
            //在UDOC打开的时候OCCX实际上是载入到默认浏览器的所以本方法要从原来的覆盖的地方重载进来。
            //</API注释>
            return false;
        }
	}
}
