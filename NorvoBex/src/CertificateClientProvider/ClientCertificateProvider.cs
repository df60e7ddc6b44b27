/*
 * Supplies a certificate-provider implementation whose values come from app settings and a shared
 * string table, with table defaults used whenever a setting is missing or empty. GetIssuer
 * resolves the issuer name, and EpClientJS calls it so the issuer spliced into its generated lines
 * matches what GetIssuer returns. EpClientJS and EpClientObj assemble output line by line into a
 * fresh StringBuilder on every call. The other overrides return fixed values.
 */
using System.Text;
using System.Configuration;
using CertificateBridge7;
using Strings = StringTable.StringTable;

namespace CertificateClientProvider
{
    /// <summary>
    /// Keeps no fields, so instances carry no state between calls.
    /// </summary>
    internal class ClientCertificateProvider : CertificateProvider13
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed type code reported to the base-class caller; configuration never changes it.
            return 201;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetIssuer()
        {
            // The setting key is itself looked up from the string table, so renaming the key means
            // changing that table entry, not this code.
            string zhengshu = ConfigurationManager.AppSettings[Strings.GetString2(1956756)];
            if (string.IsNullOrEmpty(zhengshu))
            {
                // An absent (null) setting and an empty one both fall back to the table default.
                zhengshu = Strings.GetString2(1956782);
            }
            return zhengshu;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            string clsId = ConfigurationManager.AppSettings[Strings.GetString2(1956820)];
            // Resolved once before building so the same issuer is spliced into both lines below,
            // with GetIssuer's fallback rules.
            string issuer = GetIssuer();
            // Same rule as the issuer: a null or empty setting falls back to the table default.
            if (string.IsNullOrEmpty(clsId))
            {
                clsId = Strings.GetString2(1956854);
            }
            // AppendLine ends each table entry with a line break, and the calls run in a fixed
            // order, so reordering them changes the generated text.
            sb.AppendLine(Strings.GetString2(1224254));
            sb.AppendLine(Strings.GetString2(846156));
            // The issuer sits between two table fragments here and again on the next line,
            // inserted exactly as configured with no escaping.
            sb.AppendLine(Strings.GetString2(1957418) + issuer + Strings.GetString2(1522700));
            sb.AppendLine(Strings.GetString2(1957758) + issuer + Strings.GetString2(1958096));
            sb.AppendLine(Strings.GetString2(1958546));
            sb.AppendLine(Strings.GetString2(1227002));
            sb.AppendLine(Strings.GetString2(1451850));
            sb.AppendLine(Strings.GetString2(1227882));
            sb.AppendLine(Strings.GetString2(1228214));
            sb.AppendLine(Strings.GetString2(1228548));
            sb.AppendLine(Strings.GetString2(1228924));
            sb.AppendLine(Strings.GetString2(1229286));
            // The only line that carries the class id, again wrapped between two table fragments.
            sb.AppendLine(Strings.GetString2(1229638) + clsId + Strings.GetString2(1958830));
            sb.AppendLine(Strings.GetString2(1230198));
            sb.AppendLine(Strings.GetString2(1230612));
            sb.AppendLine(Strings.GetString2(1231034));
            sb.AppendLine(Strings.GetString2(1341704));
            sb.AppendLine(Strings.GetString2(1231794));
            sb.AppendLine(Strings.GetString2(1232438));
            sb.AppendLine(Strings.GetString2(1232818));
            sb.AppendLine(Strings.GetString2(1233652));
            sb.AppendLine(Strings.GetString2(1035426));
            sb.AppendLine(Strings.GetString2(1233884));
            sb.AppendLine(Strings.GetString2(1163136));
            sb.AppendLine(Strings.GetString2(1959246));
            // A new builder is returned on each call, so callers may append to it freely.
            return sb;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Seven fixed table lines with no configuration input, so the output is identical on
            // every call.
            sb.AppendLine(Strings.GetString2(1235036));
            sb.AppendLine(Strings.GetString2(1038612));
            sb.AppendLine(Strings.GetString2(113762));
            sb.AppendLine(Strings.GetString2(142622));
            sb.AppendLine(Strings.GetString2(275910));
            sb.AppendLine(Strings.GetString2(973066));
            sb.AppendLine(Strings.GetString2(1235278));
            return sb;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // An empty builder rather than null, so callers can append to it without a null check.
            return new StringBuilder();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // Empty string, not null.
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Taken from the string table, not from configuration.
            return Strings.GetString2(69820);
        }
    }
}
