/*
 * A certificate provider that does no device or certificate work. Initialization, the PIN check
 * and the certificate-type query return fixed codes without looking at their arguments.
 * Server-side verification returns a string-table entry. The client script and markup are built
 * from string-table entries, with one application setting spliced into the script.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using CaContracts;

namespace CertificateSigning.Fallback
{
    /// <summary>
    /// Only state is the empty ProgID array; every override answers from constants, the string
    /// table or configuration.
    /// </summary>
    class FallbackCertificateProvider : NorvoBex.CommonCA
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FallbackCertificateProvider()
        {
            // An empty array instead of null lets callers of GetProgID iterate without a null
            // check.
            progIds = new string[0];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed provider code returned unchanged on every call; the other provider in this
            // document uses a different one.
            return 138;
        }

        private string[] progIds;


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// 不管CA，ee是什么情况，都默认初始化成功
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int Seckey)
        {
            // Seckey is ignored, so initialization reports success even with no device present.
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string p_strCert,
            string p_sOriginalData, string p_strSignedData)
        {
            try
            {


                // This is the same entry the other provider returns when a signature fails to
                // verify. The catch yields a different entry only if the lookup itself throws.
                return StringTable.StringTable.GetString2(69826);

            }
            catch (Exception)
            {
                return StringTable.StringTable.GetString2(11324);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder sA = new StringBuilder();
            string strTopPath = System.Configuration.ConfigurationManager.AppSettings["IIS_FEILDID"];

            // Each entry becomes its own line in array order: eight head lines, the line carrying
            // strTopPath, then eight tail lines, 17 lines in all.
            int[] headParts = { 3325594, 3343694, 3326086, 3326552, 3344162, 3344532, 3345050, 3345452 };
            foreach (int part in headParts)
            {
                sA.AppendLine(StringTable.StringTable.GetString2(part));
            }
            sA.AppendLine(StringTable.StringTable.GetString2(3345936) + strTopPath + StringTable.StringTable.GetString2(3346106));
            int[] tailParts = { 3346422, 862946, 3346882, 3347472, 3347898, 3348360, 3348896, 3349264 };
            foreach (int part in tailParts)
            {
                sA.AppendLine(StringTable.StringTable.GetString2(part));
            }
            return sA;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sB = new StringBuilder();
            // Both entries are appended with no newline between them, unlike the line-per-entry
            // output of EpClientJS.
            sB.Append(StringTable.StringTable.GetString2(3349654));
            sB.Append(StringTable.StringTable.GetString2(3349876));
            return sB;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder rather than null, so callers can append to or render it
            // directly.
            return new StringBuilder();
        }

        /// <summary>
        /// 检查用户口令
        /// </summary>
        /// <param name="p_sPassword">UKey口令</param>
        /// <returns>操作失败：0；口令错误：1；操作成功：2</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string p_sPassword)
        {

            // p_sPassword is never checked; 2 is returned for any input, including null.
            return 2;

        }


        //CA打开证书类型
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }



    }
}
