/*
 * Supplies a certificate adapter for CA type 144 by overriding the base adapter's members with
 * fixed answers. Text results come from string-table lookups by numeric key. The front-end script
 * is assembled line by line in a fixed sequence, and the remaining members return constants or
 * empty values. No state is kept between calls, so members can be called in any order.
 */
using System;
using System.Text;

namespace CaClient2
{
    /// <summary>
    /// 作废，具体咨询CA组
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class CaClientProvider : CertAdapter2.CertificateAdapter8
    {
        /// <summary>
        /// Type code that identifies this adapter; it is 144 on every call.
        /// </summary>
        public override int CAType() { return 144; }

        public override string DataVerifyOnServer(string strPdfAbsolutePath, string strSignValue, string strCertPem)
        {
            try
            {
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                // If the lookup above throws, a different string-table entry is returned instead,
                // so the method hands back a string rather than letting that exception escape.
                return StringTable.StringTable.GetString2(11324);
            }
        }

        /// <summary>
        /// 返回加载的前端JS整个内容
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            // A fresh builder is created on each call, so callers never share or alter an earlier
            // result.
            StringBuilder builder = new StringBuilder();

            // Each entry is appended with AppendLine, so the result holds one entry per line in
            // exactly this sequence; reordering these calls reorders the emitted script.
            builder.AppendLine(StringTable.StringTable.GetString2(2237810));
            builder.AppendLine(StringTable.StringTable.GetString2(2237882));
            builder.AppendLine(StringTable.StringTable.GetString2(199042));
            builder.AppendLine(StringTable.StringTable.GetString2(2241730));
            builder.AppendLine(StringTable.StringTable.GetString2(2242294));
            builder.AppendLine(StringTable.StringTable.GetString2(2242790));
            builder.AppendLine(StringTable.StringTable.GetString2(2243172));
            builder.AppendLine(StringTable.StringTable.GetString2(2300650));
            builder.AppendLine(StringTable.StringTable.GetString2(98328));
            builder.AppendLine(StringTable.StringTable.GetString2(2301028));
            builder.AppendLine(StringTable.StringTable.GetString2(2301326));
            builder.AppendLine(StringTable.StringTable.GetString2(2244754));
            builder.AppendLine(StringTable.StringTable.GetString2(1127008));
            builder.AppendLine(StringTable.StringTable.GetString2(1128280));
            builder.AppendLine(StringTable.StringTable.GetString2(1128730));
            builder.AppendLine(StringTable.StringTable.GetString2(924614));
            builder.AppendLine(StringTable.StringTable.GetString2(1361438));
            builder.AppendLine(StringTable.StringTable.GetString2(2302036));
            builder.AppendLine(StringTable.StringTable.GetString2(2302236));
            builder.AppendLine(StringTable.StringTable.GetString2(2302414));
            builder.AppendLine(StringTable.StringTable.GetString2(2302638));
            builder.AppendLine(StringTable.StringTable.GetString2(2302826));

            return builder;
        }

        /// <summary>
        /// 前端 EpSeal关连JS对象，多行
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder builder = new StringBuilder();
            // Two entries, each on its own line, make up the object text.
            builder.AppendLine(StringTable.StringTable.GetString2(1361718));
            builder.AppendLine(StringTable.StringTable.GetString2(2303020));
            return builder;
        }

        public override string EpClientAxdName()
        {
            // Returns an empty string, not null.
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            // A new empty builder is returned on each call, never null.
            return new StringBuilder();
        }

        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        public override int CheckUserPin(string userpin)
        {

            // Returns 2 whatever PIN is passed in.
            return 2;
        }

    }

}
