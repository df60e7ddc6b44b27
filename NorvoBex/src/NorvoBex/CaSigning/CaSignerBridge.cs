/*
 * Wraps a COM signing component that is created from its CLSID on first use and then shared
 * through objUCCServer by the four COM-calling methods, which call it by method name through
 * reflection. Two further methods instead call a CA web-service gateway to check a certificate or
 * share certificate information, and return the code from the service's reply.
 */
using System;
using System.Management;

namespace NorvoBex.CaSigning
{
    /// <summary>
    /// 类名：CaSignerBridge
    /// 功能：CA扩展接口
    /// </summary>
    public class CaSignerBridge
    {
        /// <summary>
        /// Null until the first COM-calling method runs, and reused by this instance after that.
        /// </summary>
        private object objUCCServer = null;

        public string GetRandomData(int i)
        {
            if (objUCCServer == null)
            {
                Type m_ObjectDll = Type.GetTypeFromCLSID(new Guid("4D8AA216-193A-4081-9E50-3AB8E63528ED"));
                objUCCServer = Activator.CreateInstance(m_ObjectDll);
            }


            // Calls the component's GetRandomData with i as its only argument and returns the
            // result as text.
            return objUCCServer.GetType().InvokeMember("GetRandomData", System.Reflection.BindingFlags.InvokeMethod, null, objUCCServer, new object[] { i }).ToString();

        }


        public string SignDataOnServer(string strData, short nDigest)
        {
            if (objUCCServer == null)
            {
                Type m_ObjectDll = Type.GetTypeFromCLSID(new Guid("4D8AA216-193A-4081-9E50-3AB8E63528ED"));
                objUCCServer = Activator.CreateInstance(m_ObjectDll);
            }

            // Init is invoked before every signing call, not only at creation, and its result is
            // discarded here.
            objUCCServer.GetType().InvokeMember("Init", System.Reflection.BindingFlags.InvokeMethod, null, objUCCServer, null);
            return objUCCServer.GetType().InvokeMember("SignDataOnServer", System.Reflection.BindingFlags.InvokeMethod, null, objUCCServer, new object[] { strData }).ToString();

        }

        public string GetServerCer()
        {
            if (objUCCServer == null)
            {
                Type m_ObjectDll = Type.GetTypeFromCLSID(new Guid("4D8AA216-193A-4081-9E50-3AB8E63528ED"));
                objUCCServer = Activator.CreateInstance(m_ObjectDll);
            }

            // The certificate text returned here is the result of the component's Init call.
            return objUCCServer.GetType().InvokeMember("Init", System.Reflection.BindingFlags.InvokeMethod, null, objUCCServer, null).ToString();
        }

        public string DataVerifyOnServer2(string OrgDate, string Cer, string Ds)
        {
            if (objUCCServer == null)
            {
                Type m_ObjectDll = Type.GetTypeFromCLSID(new Guid("4D8AA216-193A-4081-9E50-3AB8E63528ED"));
                objUCCServer = Activator.CreateInstance(m_ObjectDll);
            }

            // Arguments are passed in the order certificate, original data, signature value, which
            // differs from this method's parameter order.
            object verRe = objUCCServer.GetType().InvokeMember("DataVerifyOnServer2", System.Reflection.BindingFlags.InvokeMethod, null, objUCCServer, new object[] { Cer, OrgDate, Ds });
            // Any result other than the exact success text, including null, maps to the failure
            // message, so callers only ever see these two strings.
            if (verRe != null && verRe.ToString() == "文档签名值校验成功")
            {
                return "文档签名值校验成功";
            }
            else
            {
                return "文档签名值校验失败";
            }
        }

        /// <summary>
        /// 校验证书是否属于该CA
        /// </summary>
        /// <param name="platformCode">平台编码</param>
        /// <param name="certSN">证书序列号</param>
        /// <param name="source">来源</param>
        /// <param name="certInfo">证书信息</param>
        /// <returns>服务返回码</returns>
        public string CheckCert(string platformCode, string certSN, string source, string certInfo)
        {
            // A new gateway client is created for each call, and only responseCode from its reply
            // is returned.
            CaServiceClient.CaServiceGateway cart = new CaServiceClient.CaServiceGateway();
            var s = cart.CheckCertificate(platformCode, certSN, source, certInfo);
            return s.responseCode;
        }

        /// <summary>
        /// 调用新增共享构建数字证书库
        /// </summary>
        /// <param name="certNum">证书序列号</param>
        /// <param name="snKey">机器码</param>
        /// <param name="platformCode">平台编码</param>
        /// <returns>服务返回码</returns>
        public string ShareUserCaInfo(string certNum, string snKey, string platformCode)
        {
            CaServiceClient.CaServiceGateway cart = new CaServiceClient.CaServiceGateway();
            // This reply's code is read from returnCode rather than responseCode.
            return cart.ShareUserCaInfo(certNum, snKey, platformCode).returnCode;
        }
    }
}
