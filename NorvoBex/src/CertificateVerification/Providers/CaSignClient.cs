/*
 * Adapts one certificate provider to the NorvoBex.CommonCA contract. Most overrides answer with
 * fixed values or with text read from StringTable. DataVerifyOnServer is the one path that calls
 * out: through CertWebServiceClient it first checks the certificate and then the signature on the
 * remote service, stopping at the first reply that does not match. EpClientJS, EpClientObj and
 * T_SignInfo build new objects on each call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;
using log4net;
using NorvoBex;

namespace CertificateVerification.Providers
{
    /// <summary>
    /// 需要生成Ukey的提供商(注意名称)
    /// </summary>
    class CaSignClient : NorvoBex.CommonCA
    {
        #region IAlvorioZJTClientTool 成员
        /// <summary>
        /// Starts as an empty array, so GetProgID gives callers a zero-length list rather than
        /// null.
        /// </summary>
        private string[] progIds = new string[0];
        private object clientObject;

        /// <summary>
        /// CA提供商类型
        /// </summary>
        /// <returns></returns>
        public override Int32 CAType()
        {
            return 249;      
        }

        /// <summary>
        /// 证书登陆来源列表
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// 初始化驱动，如果需要可以重载。
        /// </summary>
        /// <returns></returns>
        public override Int32 CAInit(Int32 d)
        {
            // The argument is ignored, and initialisation reports 1 without doing any driver work.
            return 1; // 返回成功
        }

        /// <summary>
        /// 服务器方面验签服务
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        public override String DataVerifyOnServer(string d, string e, string i)
        {
            // Any exception from creating the client or from either remote call is caught below
            // and returned as failure entry 11324. This includes a call that runs past the 5000 ms
            // Timeout set in CertWebServiceClient.
            try
            {
                CertificateVerification.Bridge.CertWebServiceClient ws = new CertificateVerification.Bridge.CertWebServiceClient();
                // The certificate check runs first and gets only e. Its reply must equal entry
                // 69826 exactly; any other reply is logged and verification stops before the
                // signature is checked.
                string f = ws.CheckCertificate(e);//认证
                if (f != StringTable.StringTable.GetString2(69826))
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error,StringTable.StringTable.GetString2(2997434) + f);
                    return StringTable.StringTable.GetString2(11324);
                }

                // The first two arguments go in swapped order, e and then d, into
                // VerifySignature's (d, e, i) parameters, while i is forwarded unchanged.
                f = ws.VerifySignature(e, d, i);//验签
                if (f != StringTable.StringTable.GetString2(69826))
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error,StringTable.StringTable.GetString2(2997482) + f);
                    return StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    // This entry is returned only when both remote replies equalled entry 69826,
                    // so callers compare the result against that same entry.
                    return StringTable.StringTable.GetString2(69826);
                }
            }
            catch (System.Exception ex)
            {
                // The exception message and the stack trace are logged together, each with its own
                // prefix and separated by a newline.
                WriteLog(NorvoBex.CABase.LogLevel.Error,StringTable.StringTable.GetString2(2997526) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2997560) + ex.StackTrace);
                return StringTable.StringTable.GetString2(11324);
            }

        }

        /// <summary>
        /// 证书控件JS加密外挂包，用于加密驱动内置JS。(EpClient)
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder vvv = new StringBuilder();
            // Each entry is appended on its own line in this fixed order, and the text is returned
            // as built, so reordering these lines changes the output.
            vvv.AppendLine(StringTable.StringTable.GetString2(2997590));
            vvv.AppendLine(StringTable.StringTable.GetString2(2997680));
            vvv.AppendLine(StringTable.StringTable.GetString2(2997980));
            vvv.AppendLine(StringTable.StringTable.GetString2(2998344));
            vvv.AppendLine(StringTable.StringTable.GetString2(2998700));
            vvv.AppendLine(StringTable.StringTable.GetString2(2999054));
            vvv.AppendLine(StringTable.StringTable.GetString2(2999404));
            vvv.AppendLine(StringTable.StringTable.GetString2(2999724));
            vvv.AppendLine(StringTable.StringTable.GetString2(3000048));
            vvv.AppendLine(StringTable.StringTable.GetString2(98328));
            vvv.AppendLine(StringTable.StringTable.GetString2(533876));
            vvv.AppendLine(StringTable.StringTable.GetString2(3000360));
            vvv.AppendLine(StringTable.StringTable.GetString2(3000708));
            vvv.AppendLine(StringTable.StringTable.GetString2(3001248));
            vvv.AppendLine(StringTable.StringTable.GetString2(3001676));
            vvv.AppendLine(StringTable.StringTable.GetString2(3001918));
            vvv.AppendLine(StringTable.StringTable.GetString2(3002192));
            vvv.AppendLine(StringTable.StringTable.GetString2(118890));
            return vvv;
        }
        /// <summary>
        /// 用于创建证书客户端对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder vvv = new StringBuilder();
            // Append followed by AppendLine joins these two entries on one line that ends with a
            // single newline.
            vvv.Append(StringTable.StringTable.GetString2(3002476));
            vvv.AppendLine(StringTable.StringTable.GetString2(534978));
            return vvv;
        }



        /// <summary>
        /// 验证PIN码合法性,1=合法，2=不合法，100(任意数字)=参数错误。
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public override int CheckUserPin(string d)
        {
            // Every PIN is answered with 2, the code the summary gives for not valid, without
            // reading d.
            return 2;
        }

        /// <summary>
        /// 获取证书类型。1=Ukey。
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }


        /// <summary>
        /// 与验签相关的信息。
        /// </summary>
        public override Dictionary<String, String> T_SignInfo()
        {
            // The collection initializer calls Add for each of the three pairs, so it would throw
            // ArgumentException if two key entries resolved to the same text.
            return new Dictionary<String, String>
            {
                { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) },
                {StringTable.StringTable.GetString2(122932),StringTable.StringTable.GetString2(3002686)},
                {StringTable.StringTable.GetString2(125756),StringTable.StringTable.GetString2(3004802)}
            };
        }
        #endregion
    }
}
