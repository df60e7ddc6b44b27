/*
 * Builds the client-side script for certificate provider type 291 from twenty-one string-table
 * entries. The object markup, the script-for-script output and the control name are left empty, so
 * the script from EpClientJS is this provider's only client output. The class overrides
 * ComCertProvider members, so callers reach these values through the base type. ZhengShuType is
 * the only other member that yields a non-empty value, and it reads one string-table entry.
 */
using CertificateAdapter2;
using CertificateService;
using StringTable;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Certificates.ClientScripts;
using System.Runtime.CompilerServices;

namespace Certificates.ClientScripts
{
    /// <summary>
    /// A provider whose results do not depend on request data or configuration: each override
    /// returns a constant or the same string-table lookups on every call.
    /// </summary>
    class ClientScriptHandler : ComCertProvider
    {
        /// <summary>
        /// The constant 291 is this provider's type code; CertificateEncryptHandler returns 285
        /// from the same override.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public override int CAType() { return 291; }

        /// <summary>
        /// The script does not change between calls, because no branch or field affects which
        /// entries are appended.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public override StringBuilder EpClientJS()
        {
            //返回一段JS
            StringBuilder sba = new StringBuilder();

            // Each line is looked up by numeric key and appended with a trailing line break. The
            // order of these twenty-one calls is therefore the order of lines in the emitted
            // script, and moving one moves that line.
            sba.AppendLine(StringTable.StringTable.GetString2(2536078));
            sba.AppendLine(StringTable.StringTable.GetString2(2536108));
            sba.AppendLine(StringTable.StringTable.GetString2(2536678));
            sba.AppendLine(StringTable.StringTable.GetString2(2537420));
            sba.AppendLine(StringTable.StringTable.GetString2(2537804));
            sba.AppendLine(StringTable.StringTable.GetString2(2538148));
            sba.AppendLine(StringTable.StringTable.GetString2(2538480));
            sba.AppendLine(StringTable.StringTable.GetString2(2538804));
            sba.AppendLine(StringTable.StringTable.GetString2(2539130));
            sba.AppendLine(StringTable.StringTable.GetString2(284104));
            sba.AppendLine(StringTable.StringTable.GetString2(2539462));
            sba.AppendLine(StringTable.StringTable.GetString2(2539754));
            sba.AppendLine(StringTable.StringTable.GetString2(2540088));
            sba.AppendLine(StringTable.StringTable.GetString2(2540738));
            sba.AppendLine(StringTable.StringTable.GetString2(2541294));
            sba.AppendLine(StringTable.StringTable.GetString2(2541838));
            sba.AppendLine(StringTable.StringTable.GetString2(2542342));
            sba.AppendLine(StringTable.StringTable.GetString2(1912504));
            sba.AppendLine(StringTable.StringTable.GetString2(2542808));
            sba.AppendLine(StringTable.StringTable.GetString2(2543074));
            sba.AppendLine(StringTable.StringTable.GetString2(2543454));

            return sba;
        }

        /// <summary>
        /// This and the next two overrides return empty values rather than null, so callers can
        /// append or compare them without a null check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public override StringBuilder EpClientObj() { return new StringBuilder(); }
        [MethodImpl(MethodImplOptions.NoInlining)] public override string EpClientAxdName() { return ""; }
        [MethodImpl(MethodImplOptions.NoInlining)] public override StringBuilder EpClientJS4JS() { return new StringBuilder(); }
        /// <summary>
        /// The type text comes from a single string-table entry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public override string ZhengShuType() { return StringTable.StringTable.GetString2(69820); }//返回数字证书类型

    }
}
