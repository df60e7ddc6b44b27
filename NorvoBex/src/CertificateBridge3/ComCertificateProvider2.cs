/*
 * Wraps a late-bound COM object as a CommonCA provider. CAInit resolves the first ProgID, creates
 * the instance into dynEndCOM and sets one property on it; most later operations then call Session
 * on dynEndCOM, invoke one or more members on the returned session object through reflection, and
 * turn the result into text with ToString. Each COM-using method catches every exception, logs it
 * through WriteLog and returns an empty string, 0 or "Cert invalid" instead of throwing. CAInit
 * must succeed before the session-based methods work; before that, or after CAClose, dynEndCOM is
 * null and those calls end in their catch blocks.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Reflection;
using NorvoBex;

namespace CertificateBridge3
{
    /// <summary>
    /// 广东CA DLL本地类.
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class ComCertificateProvider2 : NorvoBex.CommonCA
    {
        /// <summary>
        /// The COM instance shared by all operations. It is null until CAInit creates it and again
        /// after CAClose, and then every dynEndCOM.GetType() call throws a NullReferenceException
        /// that the calling method's catch turns into its failure value.
        /// </summary>
        object dynEndCOM = null; 
        
        /// <summary>
        /// Only the first entry is ever used, by CAInit for both the type lookup and the property
        /// value.
        /// </summary>
        string[] progIds = { "EntstUKEY26.CStsEntSimpleX.1", "CAMananerCOM.CAClient" };

        /// <summary>
        /// CA类型标识
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // A fixed type code, returned without touching the COM object.
            return 26;
        }

        /// <summary>
        /// Returns the field array itself, not a copy, so a caller that changes element 0 changes
        /// which ProgID the next CAInit uses.
        /// </summary>
        public override string[] GetProgID()
        {
            return progIds;
        }

        #region CA初始化

        public override int CAInit(int port)
        {
            Type queryInterfaces;
            try
            {
                // With throwOnError set to true, an unregistered ProgID throws here instead of
                // returning null, so the failure is logged and 0 is returned rather than passing
                // null to CreateInstance.
                queryInterfaces = Type.GetTypeFromProgID(GetProgID()[0], true);
                //服务器通过调用LateBinding.CreateInstance()得到COM的实例
                dynEndCOM = Activator.CreateInstance(queryInterfaces);
                //后期绑定技术要通过Late binding call调用对象中的方法,也就是COM的方法
                queryInterfaces.InvokeMember("m_EntCspWrapMD5", BindingFlags.SetProperty, null, dynEndCOM, new object[] { GetProgID()[0] });
                // Reaching this return means the type resolved, the instance was created and the
                // m_EntCspWrapMD5 property accepted the ProgID string; no session is requested
                // here, because each later operation calls Session itself.
                return 1;
            }
            catch (Exception ex)
            {
                // If creation succeeded but the property set failed, dynEndCOM still holds the new
                // instance even though 0 is returned.
                WriteLog(LogLevel.Error, "CA驱动配置异常：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // Only drops the reference; no member is invoked on the COM object. Later
            // session-based calls fail until CAInit runs again.
            dynEndCOM = null;
        }
        #endregion

        #region 证书初始化
        public override int CertInit(int port, string certSN, string strPass)
        {
            try
            {
                // Neither certSN nor strPass is passed to the COM object; the body reports success
                // without any call that could throw.
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "CA初始化异常：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return 0;
            }
        }
        #endregion

        #region 获取证书序列号
        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            // Two late-bound hops: Session returns a session object from dynEndCOM, then
            // GetEntCertSN is invoked on it. A null result makes ToString throw, which is caught
            // and becomes an empty string.
            try
            {
                //Get context
                object lsg_context = dynEndCOM.GetType().InvokeMember("Session",BindingFlags.InvokeMethod, null, dynEndCOM, new Object[] {});
                //get SN
                object lsg_SN = lsg_context.GetType().InvokeMember("GetEntCertSN", BindingFlags.InvokeMethod, null, lsg_context, new Object[] { });
                //显示序列号
                return lsg_SN.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取证书SN异常：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region 获取证书单位名称
        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            // Same Session-then-member pattern as GetCertSN, here invoking GetCertInfo with the
            // string argument "256" exactly as written.
            try
            {
                //Get context
                object lsg_context = dynEndCOM.GetType().InvokeMember("Session", BindingFlags.InvokeMethod, null, dynEndCOM, new Object[] { });
                //get company
                object lsg_company = lsg_context.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, lsg_context, new Object[] { "256" });
                //显示证书中的颁发单位
                return lsg_company.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取证书单位名称异常：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region 获取证书有效期
        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            // EntCertValidDate is read with GetProperty rather than invoked as a method, and is
            // returned in whatever text form its ToString produces.
            try
            {
                //Get context
                object lsg_context = dynEndCOM.GetType().InvokeMember("Session", BindingFlags.InvokeMethod, null, dynEndCOM, new Object[] { });
                //get date
                object lsg_validdate = lsg_context.GetType().InvokeMember("EntCertValidDate", BindingFlags.GetProperty, null, lsg_context, new Object[] { });
                //显示证书日期
                return lsg_validdate.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取证书有效期异常：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region 获取证书DN
        public override string GetCertDN(string certSN)
        {
            try
            {
                // Returns the first ProgID as a literal for any certSN, without touching
                // dynEndCOM, so this call gives the same answer even before CAInit.
                return "EntstUKEY26.CStsEntSimpleX.1";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取证书DN异常：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region 获取证书上下文
        public override string GetCertConext()
        {
            // Context is invoked as a method on the session object. GetCertEncrypt and the
            // session-based branches of GetEncryptSK and GetDecryptSK use the same call to obtain
            // the value they pass to put_EntCertChain.
            try
            {
                //Get context
                object lsg_context = dynEndCOM.GetType().InvokeMember("Session", BindingFlags.InvokeMethod, null, dynEndCOM, new Object[] { });
                //get context
                object lsg_Context = lsg_context.GetType().InvokeMember("Context", BindingFlags.InvokeMethod, null, lsg_context, new Object[] { });
                //显示证书上下文
                return lsg_Context.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取证书上下文异常：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region 签章
        public override string SignData(string inData, short isBase64)
        {
            string endValue;
            
            // SignMsg is called with inData and the fixed integer 1, and its result is returned as
            // text.
            try
            {
                //Get context
                object lsg_context = dynEndCOM.GetType().InvokeMember("Session", BindingFlags.InvokeMethod, null, dynEndCOM, new Object[] { });
                //签名
                object lsg_NSign = lsg_context.GetType().InvokeMember("SignMsg", BindingFlags.InvokeMethod, null, lsg_context, new Object[] { inData, 1 });
                endValue = lsg_NSign.ToString();
            }
            catch (Exception ex)
            {
                // The failing input is appended to the log entry, and the caller receives an empty
                // string.
                WriteLog(LogLevel.Error, "签章异常：" + ex.Message + Environment.NewLine + ex.StackTrace + "【inData:" + inData);
                endValue = "";
            }
            return endValue;
        }
        #endregion

        #region 验签
        public override string DataVerify(string enSingedData, string cert, string indata, short plainLength, string certSN, short isventrust, short isBase64)
        {
            string endValue;
            // Only enSingedData, indata and the fixed integer 1 are passed to VerifySignedMsg.
            try
            {
                //Get context
                object lsg_context = dynEndCOM.GetType().InvokeMember("Session", BindingFlags.InvokeMethod, null, dynEndCOM, new Object[] { });
                //验签名
                object lsg_Verify = lsg_context.GetType().InvokeMember("VerifySignedMsg", BindingFlags.InvokeMethod, null, lsg_context, new Object[] { enSingedData, indata, 1 });
                // Only a boxed bool false counts as a failed verification; true, null or any
                // non-bool result all give "True". For example, an int 0 from the COM call is not
                // a bool, so it is reported as "True".
                if (lsg_Verify is bool && !(bool)lsg_Verify)
                {
                    WriteLog(LogLevel.Error, "验签失败：" + "【enSingedData:" + enSingedData + "】【cert:" + cert + "】【indata" + indata);
                    endValue = "Cert invalid";
                }
                else
                {
                    endValue = "True";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "验签异常：" + ex.Message + Environment.NewLine + ex.StackTrace +"【enSingedData:"+enSingedData+"】【cert:"+cert+"】【indata"+indata);
                // Exceptions, including the null dynEndCOM case when CAInit has not run, return
                // the same "Cert invalid" text as a false verification, so the return value alone
                // cannot tell the two apart.
                endValue = "Cert invalid";
            }
            return endValue;
        }

        #endregion

        #region 获取证书加密公钥
        public override string GetCertEncrypt()
        {
            // Produces the same value as GetCertConext, through the same Session then Context
            // calls.
            try
            {
                //Get context
                object lsg_context = dynEndCOM.GetType().InvokeMember("Session", BindingFlags.InvokeMethod, null, dynEndCOM, new Object[] { });
                //get context
                object lsg_Context = lsg_context.GetType().InvokeMember("Context", BindingFlags.InvokeMethod, null, lsg_context, new Object[] { });
                //显示证书上下文
                return lsg_Context.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取证书加密公钥异常：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region 获取加密会话密钥
        public override string GetEncryptSK(string CertEnvp, string KeyFile)
        {
            // The source of the certificate chain depends on whether KeyFile names an existing
            // file: if so, the chain is read from that file; otherwise the session's own Context
            // value is used.
            if (File.Exists(KeyFile) == true)
            {
                //调用粘贴证书函数
                ShowLog("加密：调用粘贴证书函数");           
                // A single session object runs put_EntCertChain, EncryptMsg with CertEnvp and the
                // fixed integer 2, then EndTransCert, in that order. The value returned is the one
                // captured from EncryptMsg before EndTransCert, whose own result is discarded.
                try
                {
                    // Starts empty, so an empty file passes an empty string to put_EntCertChain.
                    string value = "";
                    // Reads with the system's default encoding.
                    StreamReader m_sr_Sf_ver_base64 = new StreamReader(KeyFile, System.Text.Encoding.Default);
                    string line;
                    // Lines are joined with no separator. For example, a file holding "AB" and
                    // "CD" on two lines yields "ABCD".
                    while ((line = m_sr_Sf_ver_base64.ReadLine()) != null)
                    {
                        value = value + line;
                    }
                    //Get context
                    object lsg_context = dynEndCOM.GetType().InvokeMember("Session", BindingFlags.InvokeMethod, null, dynEndCOM, new Object[] { });
                    //put
                    object lsg_Put = lsg_context.GetType().InvokeMember("put_EntCertChain", BindingFlags.InvokeMethod, null, lsg_context, new Object[] { value });
                    //加密
                    object lsg_attch = lsg_context.GetType().InvokeMember("EncryptMsg", BindingFlags.InvokeMethod, null, lsg_context, new Object[] { CertEnvp, 2 });
                    //获取加密后的值 
                    lsg_context.GetType().InvokeMember("EndTransCert", BindingFlags.InvokeMethod, null, lsg_context, new Object[] { });
                    //显示加密后的值
                    return lsg_attch.ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "获取加密会话密钥异常：" + ex.Message + Environment.NewLine + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                //调用编辑明文函数
                ShowLog("加密：调用编辑明文函数");
                // Session is called twice here. The first session supplies Context, passed as the
                // raw object, and the second session takes it through put_EntCertChain, then runs
                // EncryptMsg with the fixed integer 2 and EndTransCert. The EncryptMsg result is
                // what gets returned.
                try
                {
                    //Get context
                    object lsg_context = dynEndCOM.GetType().InvokeMember("Session", BindingFlags.InvokeMethod, null, dynEndCOM, new Object[] { });
                    //get context
                    object lsg_Context = lsg_context.GetType().InvokeMember("Context", BindingFlags.InvokeMethod, null, lsg_context, new Object[] { });
                    //获取context
                    object lsg_context1 = dynEndCOM.GetType().InvokeMember("Session", BindingFlags.InvokeMethod, null, dynEndCOM, new Object[] { });
                    //put
                    object lsg_Put = lsg_context1.GetType().InvokeMember("put_EntCertChain", BindingFlags.InvokeMethod, null, lsg_context1, new Object[] { lsg_Context });
                    //加密
                    object lsg_attch = lsg_context1.GetType().InvokeMember("EncryptMsg", BindingFlags.InvokeMethod, null, lsg_context1, new Object[] { CertEnvp, 2 });
                    //获取加密后的值 
                    lsg_context1.GetType().InvokeMember("EndTransCert", BindingFlags.InvokeMethod, null, lsg_context1, new Object[] { });
                    //显示加密后的值
                    return lsg_attch.ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "获取加密会话密钥异常：" + ex.Message + Environment.NewLine + ex.StackTrace);
                    return "";
                }
            }
        }

        #endregion

        #region 获取解密会话密钥
        public override string GetDecryptSK(string ECryptSMK)
        {
            // Follows the no-file branch of GetEncryptSK, but Context is converted to a string
            // before put_EntCertChain, and DecryptMsg receives only the ciphertext. Its result is
            // captured before EndTransCert and returned as text, or as an empty string on any
            // failure.
            try
            {
                //Get context
                object lsg_context = dynEndCOM.GetType().InvokeMember("Session", BindingFlags.InvokeMethod, null, dynEndCOM, new Object[] { });
                //get context
                object lsg_Context = lsg_context.GetType().InvokeMember("Context", BindingFlags.InvokeMethod, null, lsg_context, new Object[] { });
                //获取context
                object lsg_context1 = dynEndCOM.GetType().InvokeMember("Session", BindingFlags.InvokeMethod, null, dynEndCOM, new Object[] { });
                //put
                object lsg_Put = lsg_context1.GetType().InvokeMember("put_EntCertChain", BindingFlags.InvokeMethod, null, lsg_context1, new Object[] { lsg_Context.ToString() });
                //解密
                object decrypt = lsg_context1.GetType().InvokeMember("DecryptMsg", BindingFlags.InvokeMethod, null, lsg_context1, new Object[] { ECryptSMK });
                //获取解密后的值
                lsg_context1.GetType().InvokeMember("EndTransCert", BindingFlags.InvokeMethod, null, lsg_context1, new Object[] { });
                //显示解密后的值
                return decrypt.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取解密会话密钥异常：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }
        #endregion

        #region 返回客户端JS脚本
        public override StringBuilder EpClientJS()
        {
            // This method and the two client builders below each return a new, empty
            // StringBuilder, so callers get empty text rather than null.
            StringBuilder m_sb = new StringBuilder();
            return (m_sb);
        }
        #endregion

        #region 返回客户端JS脚本
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder m_sb = new StringBuilder();
            return (m_sb);
        }
        #endregion

        #region 返回客户端COM对象
        public override StringBuilder EpClientObj()
        {
            StringBuilder m_sb = new StringBuilder();
            return (m_sb);
        }
        #endregion

        #region 修改用户口令
        public override int CheckUserPin(string strCertSN)
        {
            // Returns the constant 2 for any strCertSN, without calling the COM object.
            return 2;
        }
        #endregion

        #region 枚举证书
        /// <summary>
        /// 枚举证书
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Returns the constant 1, without calling the COM object.
            return 1;
        }
        #endregion
    }
}
