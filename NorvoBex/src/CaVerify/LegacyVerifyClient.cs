/*
 * Derives from ComCaProvider and marks the class Obsolete. Its overrides return fixed values, or
 * script text built from StringTable.GetString2 entries. EpClientJS alone reads request state:
 * when an HttpContext exists it builds a key and splices it into one script line.
 * DataVerifyOnServer and CheckUserPin ignore their arguments.
 */
using System;
using log4net;
using System.Web;

namespace CaVerify
{
    /// <summary>
    /// The compiler warns at every use of this type, but it still compiles and runs.
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    internal class LegacyVerifyClient : CertificateCom2.ComCaProvider
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string sSignature, string sHashCode, string sCertInfo)
        {
            // None of the three arguments is read; every call returns entry 69826.
            return StringTable.StringTable.GetString2(69826);
        }

        //JavaScript 代码
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS()
        {
            var sb = new System.Text.StringBuilder();

            //执行客户端方法
            sb.AppendLine(StringTable.StringTable.GetString2(143060));

            // The key stays empty outside a request, so the later splice then inserts nothing.
            String strKey = "";
            if (System.Web.HttpContext.Current != null)
            {
                // Millisecond runs only from 0 to 999. For path "/app" at .045 seconds, the middle
                // part is "45".
                strKey = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + System.DateTime.Now.Millisecond.ToString() + StringTable.StringTable.GetString2(143346);
            }
            sb.AppendLine(StringTable.StringTable.GetString2(143406));
            // The key is the only variable text in the script; every other line is a fixed entry.
            sb.AppendLine(StringTable.StringTable.GetString2(144190) + strKey + StringTable.StringTable.GetString2(145018));
            sb.AppendLine(StringTable.StringTable.GetString2(145536));
            sb.AppendLine(StringTable.StringTable.GetString2(146032));
            sb.AppendLine(StringTable.StringTable.GetString2(146534));
            sb.AppendLine(StringTable.StringTable.GetString2(146938));
            sb.AppendLine(StringTable.StringTable.GetString2(147342));
            sb.AppendLine(StringTable.StringTable.GetString2(147688));
            sb.AppendLine(StringTable.StringTable.GetString2(148184));
            sb.AppendLine(StringTable.StringTable.GetString2(148524));
            sb.AppendLine(StringTable.StringTable.GetString2(149240));
            sb.AppendLine(StringTable.StringTable.GetString2(149926));
            sb.AppendLine(StringTable.StringTable.GetString2(150402));
            sb.AppendLine(StringTable.StringTable.GetString2(150928));
            sb.AppendLine(StringTable.StringTable.GetString2(151326));
            sb.AppendLine(StringTable.StringTable.GetString2(151798));

            return sb;
        }

        //BS-JavaScript 中调用的OCX控件代码
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientObj()
        {
            var sb = new System.Text.StringBuilder();

            sb.AppendLine(StringTable.StringTable.GetString2(152078));
            sb.AppendLine(StringTable.StringTable.GetString2(152290));

            return sb;
        }

        //OCX控件名
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        //证书相关信息
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return "Ca";
        }

        //CA中，用户的PIN验证方式
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string sPIN)
        {
            // sPIN is not read; every input yields Success.
            return (int)CheckResultEnum.Success;
        }
    }
}
