/*
 * Wraps a COM certificate component in the NorvoBex.CommonCA contract, and also supplies the
 * browser script the page uses for seal signing. The component is created late-bound from a class
 * ID and every member is invoked through reflection. CAInit must run first: it creates the shared
 * certObject, calls AXInit, selects the USB key once and caches the PIN. Most certificate methods
 * then call GetCertInfo, SignData, VerifyP7, encryptDataByPrikey or DecryptData on that same
 * object. CAClose drops the object, so a later call needs CAInit again. Each wrapper catches
 * exceptions, writes them through ShowLog and returns an empty string, 0 or "0" instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using CaContracts;
using Microsoft.Win32;
using System.ComponentModel;
using System.Diagnostics;
namespace CertSeal
{
    /// <summary>
    /// Instance state is shared by all calls: the COM object, whether a key has been selected, and
    /// the cached PIN. No method here synchronises access to these fields.
    /// </summary>
    class CertSealProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// GetProgID returns this array itself and not a copy, so a caller that writes into it
        /// changes what later calls see.
        /// </summary>
        private string[] progIds = new string[] { "", "" };
        /// <summary>
        /// Set by CAInit and cleared by CAClose. While it is null, every reflection call on it
        /// throws a NullReferenceException, which the catch blocks turn into their failure values.
        /// </summary>
        private object certObject;//证书操作对象
        /// <summary>
        /// Holds the result of SelectUsbkey so the key is selected at most once per CAInit/CAClose
        /// cycle. CAInit, SignData and GetDeviceNum each test it before selecting, and CAClose
        /// resets it.
        /// </summary>
        private Boolean usbKeySelected = false;
        /// <summary>
        /// Filled from GetPinCode when empty by CAInit and GetDeviceNum, and overwritten on every
        /// call by GetEncryptSK and GetDecryptSK. CAClose leaves it as it is, so a PIN read once
        /// survives later CAClose/CAInit cycles.
        /// </summary>
        private String pinCode = "";//ＰＩＮ码标识:用于验证ＰＩＮ码或签名时使用

        /// <summary>
        /// CA类型:用于CA厂商信息的查询或者是否需要reload加载login.axd文件时使用．
        ///（0.基于控件;1.纯JS类型的程序内容包;2.只需要xxx.axd文件）
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Constant type code returned to the caller; this class does not read it itself.
            return 197;
        }
        /// <summary>
        /// ProgID:控件ID，如果有多个版本，将老版本依次写在后面
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;//["progID","oldprogID","oldprogID..."];
        }
        /// <summary>
        /// 初始化证书服务环境
        /// </summary>
        /// <param name="d">默认值：1，表示锁定插入的key证书．不同的厂商对于多个Key同时插入时的初始化表示不一样，需要根据项目实际情况处理．</param>
        /// <returns>成功1,失败0</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
        {
            try
            {
                // Type.GetTypeFromCLSID returns a type even for a class ID that is not registered.
                // A missing component therefore fails at CreateInstance, and the catch turns that
                // failure into 0.
                Type certObjectType = Type.GetTypeFromCLSID(new Guid("4C5AE841-F07A-489A-8765-7D7575FB1FF5"));
                certObject = Activator.CreateInstance(certObjectType);
                // On each new instance, AXInit is called before key selection and PIN reading;
                // GetDeviceNum repeats the same order on its own instance.
                certObject.GetType().InvokeMember("AXInit", BindingFlags.InvokeMethod, null, certObject, new object[] { "YOUR_AX_LICENSE_KEY" });

                // The flag is not reset when CAInit runs again without CAClose. In that case the
                // new instance in certObject does not get its own SelectUsbkey call.
                if (!usbKeySelected)
                {
                    // Convert.ToBoolean accepts a bool, a number (nonzero means true) or the
                    // strings "True"/"False" from the component. Any other string throws
                    // FormatException, which lands in the catch.
                    usbKeySelected = Convert.ToBoolean(certObject.GetType().InvokeMember("SelectUsbkey", BindingFlags.InvokeMethod, null, certObject, new object[] { "", "", "" }));
                }
                // Only a null or empty cached PIN causes a read. A value left by an earlier call,
                // including one set by GetEncryptSK, is kept.
                if (String.IsNullOrEmpty(pinCode))
                {                   
                    //如果为空，读取文件中的ＰＩＮ码
                    pinCode = certObject.GetType().InvokeMember("GetPinCode", BindingFlags.InvokeMethod, null, certObject, new object[] { "", "", "" }).ToString();
                }

                // Returns 1 whenever no step threw; a false result from SelectUsbkey does not
                // change the return value.
                return 1;
            }
            catch (Exception ex1)
            {
                // The failure is logged with its message and stack trace, and reported to the
                // caller only as 0.
                ShowLog("证书初始化失败:" + ex1.Message + Environment.NewLine + "堆栈信息:" + ex1.StackTrace);
                return 0;
            }


        }
        /// <summary>
        /// 释放证书服务环境(释放单例对象$资源)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only the reference is dropped; no member is called on the COM object, and pinCode
            // keeps its value.
            certObject = null;
            usbKeySelected = false;
        }
        /// <summary>
        /// 初始化证书
        /// </summary>
        /// <param name="d">参数1，不能为空，若为null,则默认为0:0表示待验签名值为二进制流，1表示待验签名值为16进制串</param>
        /// <returns>成功1,失败0</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int d, string e, string i)
        {
            try
            {
                // Returns 1 without calling the component; the COM object is set up by CAInit
                // instead.
                return 1;
            }
            catch (Exception ex2)
            {
                ShowLog("初始化证书失败:" + ex2.Message + Environment.NewLine + "堆栈信息:" + ex2.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取证书序列号
        /// </summary>       
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Calls GetCertInfo with the selector "12" and converts the object it gets back
                // with ToString. A null result makes ToString throw, and the catch then returns an
                // empty string.
                object certSN = certObject.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, certObject, new object[] { "12" });
                if (!string.IsNullOrEmpty(certSN.ToString()))
                    return certSN.ToString();
                else
                    return "";
            }
            catch (Exception ex5)
            {
                ShowLog("获取证书序列号:" + ex5.Message + Environment.NewLine + "堆栈信息:" + ex5.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书单位
        /// </summary>       
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // Takes the text after the first '@', cuts that at the first '|', and drops the
                // first character. Example: "x@ Unit|rest" gives " Unit|rest", then " Unit", then
                // "Unit". With no '@', Split yields one element and [1] throws
                // IndexOutOfRangeException. If the piece before '|' is empty, Substring(1) throws
                // ArgumentOutOfRangeException. Both cases end in the catch and return "".
                return certObject.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, certObject, new object[] { "GetSignCert" }).ToString().Split('@')[1].Split('|')[0].ToString().Substring(1);
            }
            catch (Exception ex6)
            {
                ShowLog("获取证书单位名称:" + ex6.Message + Environment.NewLine + "堆栈信息:" + ex6.StackTrace);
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
                // Returns the whole GetCertInfo("GetSignCert") text without parsing it. GetCertDN
                // and GetCertConext make the identical call.
                return certObject.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, certObject, new object[] { "GetSignCert" }).ToString();
            }
            catch (Exception ex7)
            {
                ShowLog("获取证书有效期:" + ex7.Message + Environment.NewLine + "堆栈信息:" + ex7.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书DN
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string d)
        {
            try
            {
                // Same request as GetCertValidDate, returned whole.
                return certObject.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, certObject, new object[] { "GetSignCert" }).ToString();
            }
            catch (Exception ex8)
            {
                ShowLog("获取证书DN:" + ex8.Message + Environment.NewLine + "堆栈信息:" + ex8.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 证书内容(证书列表选择座位人证书解析时使用)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                //GetSignCert:签名证书; GetEncryptCert:加密证书;
                return certObject.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, certObject, new object[] { "GetSignCert" }).ToString();
            }
            catch (Exception ex9)
            {
                ShowLog("证书内容:" + ex9.Message + Environment.NewLine + "堆栈信息:" + ex9.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 对数据原文进行签名
        /// </summary>
        /// <param name="d">待签名的数据原文</param>
        /// <param name="e">参数2，可为空(预留参数)</param>
        /// <returns>签名（结果将会返回Base64串）</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string d, short e)
        {
            try
            {
                // If the key was not selected yet, for example because selection failed in CAInit,
                // selection is tried again here before signing.
                if (!usbKeySelected)
                {
                    usbKeySelected = Convert.ToBoolean(certObject.GetType().InvokeMember("SelectUsbkey", BindingFlags.InvokeMethod, null, certObject, new object[] { "", "", "" }));
                }
                // Passes the text, the algorithm name "MD5" and true to the component's SignData,
                // and returns its result converted with ToString.
                return certObject.GetType().InvokeMember("SignData", BindingFlags.InvokeMethod, null, certObject, new object[] { d, "MD5", true }).ToString();
            }
            catch (Exception ex10)
            {              

                // The log line carries the input text d together with the error.
                ShowLog("签名失败:" + ex10.Message + Environment.NewLine + "堆栈信息:" + ex10.StackTrace + "方法参数d：" + d);
                return "";
            }
        }
        /// <summary>
        /// 数据验证（验签）
        /// </summary>
        /// <param name="d">不能为空，若为null,则默认为0:0表示待验签的原文未做Base64编码，1表示原文做Base64编码</param>
        /// <param name="e">待验签的原文</param>
        /// <param name="i">签名值（签名时被做过Base64，那么该参数也需要做Base64编码）</param>
        /// <param name="o">不能为空，若为null,则默认为0:0表示待验签名值为二进制流，1表示待验签名值为16进制串</param>
        /// <param name="p">不能为空，若为null,则默认为0:0表示证书使用base64编码，1表示不编码</param>
        /// <param name="t">默认是0</param>
        /// <param name="@as">默认是0</param>
        ///<retruns>1:验证通过，0:验证失败</retruns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as)
        {
            try
            {
                // The result depends on VerifyP7, called with the signature value i and a fixed
                // key string. A true result gives "1" and a false one gives "0".
                if (Convert.ToBoolean(certObject.GetType().InvokeMember("VerifyP7", BindingFlags.InvokeMethod, null, certObject, new object[] { i, "YOUR_VERIFY_KEY" })))
                {
                    return "1";//验证通过
                }
                else
                    return "0";//验证失败
            }
            catch (Exception ex11)
            {
                // A thrown exception also yields "0", so callers see an error and a failed check
                // as the same value. The log line includes d, e and i.
                ShowLog("验证失败:" + ex11.Message + Environment.NewLine + "堆栈信息:" + ex11.StackTrace + "方法参数d：" + d + "----e:" + e + "----i:" + i);
                return "0";//验证失败
            }
        }
        /// <summary>
        /// 只在设置--》验证管理--》手签--》密码强度判断---》强制使用UK进行验签（1：是本地parpare2sign传数据，验签是服务端方签）
        /// 数据验证（验签）
        /// </summary>
        /// <param name="d">不能为空，若为null,则默认为0:0表示待验签的原文未做Base64编码，1表示原文做Base64编码</param>
        /// <param name="e">待验签的原文</param>
        /// <param name="i">签名值（签名时被做过Base64，那么该参数也需要做Base64编码）</param>
        /// <returns>1:验证通过，0:验证失败</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string d, string e, string i)
        {
            // Constant "0": server-side verification reports failure on every call.
            return "0";//验证失败
        }
        /// <summary>
        ///  获取证书加密公钥：公钥证书Base64编码后的字符串
        /// </summary>      
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {

                // Uses the selector "GetEncryptCert", whereas the other certificate getters ask
                // for "GetSignCert".
                return certObject.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, certObject, new object[] { "GetEncryptCert" }).ToString();
            }
            catch (Exception ex15)
            {
                ShowLog("获取证书公钥或者是加密公钥:" + ex15.Message + Environment.NewLine + "堆栈信息:" + ex15.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取对称密钥数字信封（第一步：加密对称密钥串；第二步：将对称密钥串加密后数据编码为字符串）
        /// </summary>
        /// <param name="d">待加密对称密钥:AES密钥SessionKey</param>
        /// <param name="e">该证书DN:证书编号(使用DES算法加密AES密钥: 加密的数据:从签名原文的JSON格式中取value的值+ENT + 时间戳)</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string d, string e)
        {
            // Both branches assign encryptBase64, either the component result or "" on an
            // exception. The branches differ only in the arguments passed to GetPinCode.
            string SessionKeyBase64Value, encryptBase64;
            // e is used as a file path. If a file exists there, its cleaned text goes to
            // GetPinCode with a fixed key string; otherwise GetPinCode gets three empty strings.
            if (File.Exists(e))
            {
                ShowLog("pin码文件存在");
                // Removes "\r\n" pairs and then any lone "\r". For example, "ab\r\ncd\r" becomes
                // "abcd".
                SessionKeyBase64Value = File.ReadAllText(e).Replace("\r\n", "").Replace("\r", "");//去掉回车换行符
                SessionKeyBase64Value = SessionKeyBase64Value.Replace("\r\n", "");
                SessionKeyBase64Value = SessionKeyBase64Value.Replace("\t", "");
                SessionKeyBase64Value = SessionKeyBase64Value.Replace("	", "");//去掉空格
                try
                {
                    // The cached PIN is replaced by the result. If this call throws,
                    // encryptDataByPrikey is skipped and the method returns "".
                    pinCode = certObject.GetType().InvokeMember("GetPinCode", BindingFlags.InvokeMethod, null, certObject, new object[] { SessionKeyBase64Value, "YOUR_VERIFY_KEY" })
                        .ToString();
                    // Encrypts d with the algorithm name "des3" and returns the component's text
                    // as is.
                    encryptBase64 = certObject.GetType().InvokeMember("encryptDataByPrikey", BindingFlags.InvokeMethod, null, certObject, new object[] { d, "des3" })
                        .ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("ep npkey error:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);
                    encryptBase64 = "";
                }
            }
            else
            {
                ShowLog("pin码文件不存在");
                try
                {
                    // Unlike CAInit, this reads the PIN on every call and overwrites any cached
                    // value.
                    pinCode = certObject.GetType().InvokeMember("GetPinCode", BindingFlags.InvokeMethod, null, certObject, new object[] { "", "", "" }).ToString();
                    encryptBase64 = certObject.GetType().InvokeMember("encryptDataByPrikey", BindingFlags.InvokeMethod, null, certObject, new object[] { d, "des3" })
                         .ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("npkey error:" + ex.Message + Environment.NewLine + "堆栈信息:" + ex.StackTrace);
                    encryptBase64 = "";
                }
            }
            return encryptBase64;
        }

        /// <summary>
        /// 解密之前使用对称密钥：（第一步：从数字信封中获取对称密钥串；第二步：将对称密钥串解密为对称密钥）
        /// 功能：用本地证书私钥解开服务器证书公钥加密后的文本
        /// </summary>       
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string d)
        {
            try
            {
                // The PIN is refreshed before each decryption. If GetPinCode throws, DecryptData
                // is never called and the method returns "".
                pinCode = certObject.GetType().InvokeMember("GetPinCode", BindingFlags.InvokeMethod, null, certObject, new object[] { "", "", "" }).ToString();
                // Decrypts d with a fixed key string and returns the component's result text
                // unchanged.
                return certObject.GetType().InvokeMember("DecryptData", BindingFlags.InvokeMethod, null, certObject, new object[] { d, "YOUR_VERIFY_KEY" })
                    .ToString();
            }
            catch (Exception ex14)
            {
                ShowLog("获取对称秘钥失败:" + ex14.Message + Environment.NewLine + "堆栈信息:" + ex14.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取EP-Client.js原代码:方法内容
        /// (后台分别判断之后返回每个厂商对应的EP_Client.js对象: 方法内容(cert_xxx.axd){主要用于初始化调用方法})
        /// (参考文档:【Req161217在线签名验证重构】EP-Client.js对象使用说明书.doc）
        /// </summary>
        /// <returns>JS 代码</returns>        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {

            // Builds the browser script as one verbatim C# string, where each doubled "" becomes a
            // single " in the output. The "'" joined in the middle only adds a quote inside a
            // commented-out script line.
            StringBuilder script = new StringBuilder();

            // In the generated script, the constructor reads P7Sisnature, CertSN and
            // P7EncryptUserInfo from the page global AlvorioCa_User, using '' for each one that is
            // null. LoadESeal stores in SEAL_NAME the label of the seal whose GUID equals CertID;
            // StartSign and checkDuan later pass SEAL_NAME to OpenSeal. SZxxClientDecrypt returns
            // the text after the first "ENT". For example, with "abcENT123", indexOf gives 3, end
            // becomes 6 and slice returns "123".
            script.AppendLine("" + @"// JScript source code
                //卓易信签章js方法对象
                function zyx(ss) {
					this.SendToUK = AlvorioCa_User.P7Sisnature == null ? '' : AlvorioCa_User.P7Sisnature;//从服务器端加载过来的base64编码后的签名值   
					this.CertID = AlvorioCa_User.CertSN == null ? '' : AlvorioCa_User.CertSN; //证书序列号
					
                    this.DecryptUID = AlvorioCa_User.P7EncryptUserInfo == null ? '' : AlvorioCa_User.P7EncryptUserInfo;
                    this.Ret = '';
                    this.obj = null;
                    this.InitOCX = function () {
                        var res = ss.download('E_AnJian_ocx/NZVLrreXj3N5CNcUllv.axd');
                        this.obj.installControl(res['dataPath']);
                    }
                   //加载控件：必须的方法:用于检查是否有compoent，加载网页签服务器端返回的base64编码后的电子印章图片
                    this.LoadESeal = function () {/*Fix Me!!1.13.1.10*/
						//alert(this.SendToUK);
                        var sizei = CreateAXHWEButton();
                        if (sizei != 1) {
                          return 0;
                        }
                        try {
                            //  window.onscroll = syncScroll();
						this.obj = document.getElementById('axSecure');	
						
							var count=this.obj.SES_GetSealCount();
							for(var i=0; i<count; i++)
							{
								var sealName = S_GetSealLabelByIndex(i);
								var sealID = S_GetSealGUIDByIndex(i);

								if(sealID != this.CertID)
									continue;
								

                            var shortname = this.obj.S_GetProperty_DSTR(sealName,'PROP_DN_GN');

                            //  var date = new Date();
                            //  if (date <= new Date(this.obj.S_GetProperty_DSTR(sealName, 'PROP_NOTAFTER').replace('-', '/')) && date >= new date(this.obj.S_GetProperty_DSTR(sealName, 'PROP_NOTBEFORE').replace('-', '/'))) {
                           // if (CertNo.toUpperCase() == this.obj.S_GetProperty_DSTR(sealName, 'PROP_SN').toUpperCase()) {
                                this.SEAL_NAME = sealName;
                                break;
                           // }
							}
                        } catch (e) {
						alert(e.message);
                            return 0;
                        }
                    }
                    //必须的方法：用于解密每个CA厂商服务器端加密后的签名认证串
                    this.SZxxClientDecrypt = function () {
                        try {
							//alert(""DecryptUID="" + this.DecryptUID);
							//alert(""CertID="" + this.CertID);
                            var z = A_API_DecryptData(this.DecryptUID, this.CertID);
							
							//alert(""z="" + z);
                            if (z != -1) {
                                var end = z.indexOf('ENT') + 3;
                                return z.slice(end);
                            }
                            //alert('认证解密失败');
							//alert("""" + window.A_API_GetLastError());
                            return 0;
                        } catch (e) {
                            alert(e.message);
                            return 0;
                        }
                    }
                    //必须的方法：用于绘制sign
                    //obj对象展现：OpenSeal  ，初始化电子印章【obj.OpenSeal(this.SEAL_NAME);】【Fix Me!!1.13.1.10】
                    //obj对象展现：SealSign，进行电子印章签章【Fix Me!!1.13.1.10】
                    this.StartSign = function () {
                        try {
						//alert(""this.SEAL_NAME="" +this.SEAL_NAME);
                           // ss.download('E_AnJian_ocx/NZVLrreXj3N5CNcUllv.axd"
            + "'" + @");
                            var obj = this.obj;
                            obj.OpenSeal(this.SEAL_NAME);
							//alert('OpenSeal OK!');
                           // var uid = this.SZxxClientDecrypt();
						   if(""freepasswdstr"".split(""$"")[1] == ""4"" || ""freepasswdstr"".split(""$"")[1] == ""5"")
							{
							var passmsg = A_API_GetLastMessage(1);
							for ( var i = 0 ; i < 3 ; i ++)
							{
								var password = prompt(passmsg,'')
								if (password === null) 
								{
									
									return 0;
								}
								
								ret = A_API_CompareUserPIN(password);
								//alert(ret);
								if (ret == 1)
									break;
							}
							}
                            var result = obj.SealSign(this.sss, 0xf);
						//	alert('SealSign OK!'+result);
                            if (result == 1) {
                                this.Ret = obj.GetStreamSignatureBase64();
                                return '操作成功';
                            }
                            else {
                                return '操作失败';
                            }
                        } catch (e) {
                            alert(e.message);
                            return '操作失败';
                        }
                    }
					
					//  ret code define
					/*
						#ifndef INT_TRUE
						#define INT_TRUE				1
						#endif

						#ifndef INT_FAILED
						#define INT_FAILED				0
						#endif

						#ifndef INT_ERR_INIT_FAILED
						#define INT_ERR_INIT_FAILED			-1
						#endif

						#ifndef INT_ERR_USER_CANCEL
						#define INT_ERR_USER_CANCEL			-2
						#endif

						#ifndef INT_ERR_INVALID_PARAM
						#define INT_ERR_INVALID_PARAM			-3
						#endif

						#ifndef INT_ERR_MEM_ALLOC_FAILED
						#define INT_ERR_MEM_ALLOC_FAILED		-4
						#endif

						#ifndef INT_ERR_OUT_BUFFER_NULL
						#define INT_ERR_OUT_BUFFER_NULL			-5
						#endif

						#ifndef INT_ERR_INIT_NOT_INVOKED
						#define INT_ERR_INIT_NOT_INVOKED		-6
						#endif
						
						#ifndef INT_ERR_INVALID_PAGE_NO
						#define INT_ERR_INVALID_PAGE_NO			-7
						#endif
						
						#ifndef INT_ERR_FILE_EXPORT_FAILED
						#define INT_ERR_FILE_EXPORT_FAILED 		-12
						#endif
						
						#ifndef INT_ERR_DEVICE_NOT_INSERT
						#define INT_ERR_DEVICE_NOT_INSERT		-20
						#endif

						#ifndef INT_ERR_PIN_ERROR
						#define INT_ERR_PIN_ERROR			-21
						#endif

						#ifndef INT_ERR_PIN_NOT_EXIST
						#define INT_ERR_PIN_NOT_EXIST			-22
						#endif

						#ifndef INT_ERR_NO_SIGNEDRECORD
						#define INT_ERR_NO_SIGNEDRECORD 		-23
						#endif

						#ifndef INT_ERR_PIN_LOCKED
						#define INT_ERR_PIN_LOCKED			-24
						#endif
					*/

						

                    //必须的方法：验证印章密钥和Key盘密钥是否相同
                    this.checkIsEquale = function () {
						var iRet = A_API_CheckIsEquale();
						alert(""check ret = "" + iRet);
						if ( iRet == 1)
							alert(""印章授权码和当前Key盘的授权码一致"");
						else if (iRet == 0)
							alert(""印章授权码和当前Key盘的授权码不一致！"");
						else
							alert(""检测印章授权码和Key盘授权码失败"");

						return iRet;
                    }
                    //必须的方法：执行电子印章印鉴断裂并盖章
                    this.checkDuan = function () {
						var iRet = A_API_CheckDuanZeng(1);
						alert(""checkDuan ret = "" + iRet);
						
						var path = document.location.href;
						var projectbase = path.substring(0, path.indexOf(""/DevelopPlatform""));
						//alert(projectbase);

						var obj = document.getElementById('axSecure');
						obj.OpenSeal(this.SEAL_NAME);
						if (iRet == 0 )
						{
							//alert(""当前印章在此前并没有增量印章！"");	
							var result = obj.SealSign(0, 0xf);
						}
							
						else if ( iRet == -1)
						{
							alert(""该章没有可以用的印章增量印章。未做印章增量操作"");
							var result = obj.SealSign(0, 0xf);
						}
						else if ( iRet == 1)
						{
							//alert(""成功恢复成最新印章图章，"");
							var result = obj.SealSignExt(100, 100, 1.0, 0, ""缩放操作成功！"");
						}
						else
						{
							alert(""执行印章检查失败，请联系实施人员！"");
							return;
						}
						if (result == 1) {
							this.Ret = obj.GetStreamSignatureBase64();
							alert('印章增强方法执行成功');
						}
						else {
							alert('印章增强方法执行失败' + obj.S_GetLastErrorString(result));
						}
                    }
                    //用于验签时：将印章Key盘中的印章图片提取出来并上传到cas服务器［非必须方法］
                    this.checkVerifyAAndA = function () {
						alert(""此方法无效"");
                    }
                    //U*Key绘制印章图片
                    this.getCacheSealGif = function () {
						alert(""此方法无效"");
                    }
                    //U*Key绘制印章图片
                    this.getCachePngImage = function () {
						alert(""此方法无效"");
                    }
                    //绘制sign时正式渲染印章
                    this.chengdu = function () {
						alert(""此方法无效"");
                    }
                   
                     return this;
                    }"+@"
              //控件实例化一个对象
               if(!AlvorioCa_Check.xxxx){
                     var oCertificateObj1224332 = new zyx();
              }
");

            // The caller receives the builder itself. In the script, checkDuan calls SealSign when
            // A_API_CheckDuanZeng returns 0 or -1, calls SealSignExt when it returns 1, and
            // returns early for any other value. When signing returns 1, the base64 stream
            // signature is stored in Ret. At load, the script creates one zyx instance,
            // oCertificateObj1224332, only when AlvorioCa_Check.xxxx is falsy.
            return script;


        }

        /// <summary>
        /// 获取EP-Client.js原代码:对象内容
        /// </summary>
        /// <returns>JS 代码</returns>      
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {

            StringBuilder script = new StringBuilder();

            // Produces an object-literal fragment with no members, as two lines: "obj:{" and "
            // },".
            script.AppendLine("obj:{");
            script.AppendLine("    },");
            return script;


        }
        /// <summary>
        /// 获取需要JS加载的AXD或者是ActiveX控件
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // No AXD or control name is supplied, so the result is always empty.
            return "";
        }
        /// <summary>
        /// 获取EP-Client.js原代码:方法内容
        /// 提取JS代码:如果CA厂商采用的是JS代码将其提取到EP-ClientJS代码中
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder; all of this provider's script comes from EpClientJS.
            return new StringBuilder();

        }
        /// <summary>
        /// 获取证书类型：UKey,用于证书列表的显示
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return "UKey";
        }
        /// <summary>
        /// 解密每个CA厂商服务器端加密后的签名认证串(云解密签名时需要此方法)
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DecryptDataOnServer(string d)
        {
            // Always returns an empty string without contacting the component.
            return "";
        }

        /// <summary>
        /// 指INI文件中【Login】段中配置的URL地址
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }
        /// <summary>
        /// ping怕码验证
        /// </summary>
        /// <param name="d">ping怕码</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string d)
        {
            //OCX控件传入用户PIN码验证
            try
            {
                //----首先验证PIN码
                AxIWEBOALib.AxDocEdit axDocEdit1 = new AxIWEBOALib.AxDocEdit();
                // The control is placed on a form that is never shown, inside the
                // BeginInit/EndInit pair, before CheckUserPin is called on it.
                System.Windows.Forms.Form formDocEditTest = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(axDocEdit1)).BeginInit();
                formDocEditTest.Controls.Add(axDocEdit1);
                ((System.ComponentModel.ISupportInitialize)(axDocEdit1)).EndInit();
                // Passes 4, the PIN d and a fixed key string to the control. Only a result of
                // exactly 1 counts as a match.
                if (axDocEdit1.CheckUserPin(4, d, "YOUR_AX_LICENSE_KEY") == 1)
                {
                    return 1;//验证通过
                }
                else
                {
                    return 0;//验证失败
                }
            }
            catch (Exception ex17)
            {
                ShowLog("验证PIN码失败:" + ex17.Message + Environment.NewLine + "堆栈信息:" + ex17.StackTrace);
                // An exception returns 2, which is distinct from 0 for a wrong PIN, so callers can
                // tell the two outcomes apart.
                return 2;
            }
        }
        /// <summary>
        /// 获取电子印章设备序列号
        /// </summary>
        /// <returns>电子印章设备序列号</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            // Works on its own COM instance instead of certObject, so it does not need CAInit
            // first. It repeats CAInit's AXInit, key-selection and PIN steps, and updates the
            // shared usbKeySelected and pinCode fields.
            object obj3 = null;
            try
            {
                Type certObjectType = Type.GetTypeFromCLSID(new Guid("4C5AE841-F07A-489A-8765-7D7575FB1FF5"));
                obj3 = Activator.CreateInstance(certObjectType);
                obj3.GetType().InvokeMember("AXInit", BindingFlags.InvokeMethod, null, obj3, new object[] { "YOUR_AX_LICENSE_KEY" });

                if (!usbKeySelected)
                {
                    usbKeySelected = Convert.ToBoolean(obj3.GetType().InvokeMember("SelectUsbkey", BindingFlags.InvokeMethod, null, obj3, new object[] { "", "", "" }));
                }
                if (String.IsNullOrEmpty(pinCode))
                {
                    //如果为空，读取文件中的ＰＩＮ码
                    pinCode = obj3.GetType().InvokeMember("GetPinCode", BindingFlags.InvokeMethod, null, obj3, new object[] { "", "", "" }).ToString();
                }

                // Issues the same GetCertInfo("12") request as GetCertSN, but on this method's own
                // instance.
                string deviceNum = obj3.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, obj3, new object[] { "12" }).ToString();
                if (deviceNum != "")
                {
                    return deviceNum;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex18)
            {
                ShowLog("获取设备序列号失败:" + ex18.Message + Environment.NewLine + "堆栈信息:" + ex18.StackTrace);
                return "";
            }
            finally
            {
                // Clears the local reference on every exit path, including the returns inside try
                // and catch.
                obj3 = null;
            }
        }
        /// <summary>
        /// 检查证书
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string CheckCert()
        {
           
            try
            {
                // Returns "1" without calling the component.
                return "1";
            }
            catch (Exception)
            {
                //验证锁是否登录异常失败，需要重厂商重新获取文件提示插入ukey
                return "0";
            }
        }
        /// <summary>
        /// 获取证书类型:1表示USBKey 2.安检一体机  3.安检BIO4.图片印章5.交管签章器6.服务器签名BIO7.服务器签名;
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // 1 means USBKey in the numbering listed in the summary.
            return 1;
        }
        /// <summary>
        /// 签章信息(远程查询证书信息)
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on every call. The three keys are distinct, so none of the
            // Add calls throws on a duplicate key.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("SignDevice", "卓易");//证书厂商
            dic.Add("SignDeviceID", "61400");//证书厂商对应id
            dic.Add("BigEncodeConvert", "2");//大字符集字符转换方式：0（CA厂商控件加密后的值直接转换成base64）1（没有把数据进行AXD解密,所以直接base64就可以）2（key盘签名时,先进行16进制传送到js再base64转换）
            return dic;
        }
    }

}
