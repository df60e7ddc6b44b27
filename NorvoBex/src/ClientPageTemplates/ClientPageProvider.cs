/*
 * Subclasses the base certificate-authority client and overrides its members to return fixed
 * values. Text comes from StringTable lookups by number, and the lines are gathered into
 * StringBuilders. EpClientJS is the only member that reads state: it uses the inherited
 * UseCustomLayOut flag to choose between two sets of lines. Each call builds and returns a new
 * object, so callers never share a result.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;

namespace ClientPageTemplates
{
    /// <summary>
    /// Declares no fields of its own; every override here returns a constant or content built from
    /// the string table.
    /// </summary>
    internal class ClientPageProvider : CertificateBridge47.CertificateAuthorityClient6
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType() { return 99; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // AppendLine adds a newline after each table entry, so the result is one line per
            // lookup, in call order.
            StringBuilder jb = new StringBuilder();
            // Both branches emit 18 lines. They match at the first, the tenth and the last seven
            // entries, so an edit to those shared lines must be made in both branches to keep the
            // layouts in step.
            if (UseCustomLayOut)
            {
                jb.AppendLine(StringTable.StringTable.GetString2(129678));
                jb.AppendLine(StringTable.StringTable.GetString2(129958));
                jb.AppendLine(StringTable.StringTable.GetString2(130352));
                jb.AppendLine(StringTable.StringTable.GetString2(662628));
                jb.AppendLine(StringTable.StringTable.GetString2(131750));
                jb.AppendLine(StringTable.StringTable.GetString2(663002));
                jb.AppendLine(StringTable.StringTable.GetString2(132466));
                jb.AppendLine(StringTable.StringTable.GetString2(161800));
                jb.AppendLine(StringTable.StringTable.GetString2(133440));
                jb.AppendLine(StringTable.StringTable.GetString2(133152));
                jb.AppendLine(StringTable.StringTable.GetString2(663266));
                jb.AppendLine(StringTable.StringTable.GetString2(134258));
                jb.AppendLine(StringTable.StringTable.GetString2(135558));
                jb.AppendLine(StringTable.StringTable.GetString2(136122));
                jb.AppendLine(StringTable.StringTable.GetString2(136730));
                jb.AppendLine(StringTable.StringTable.GetString2(659974));
                jb.AppendLine(StringTable.StringTable.GetString2(102530));
                jb.AppendLine(StringTable.StringTable.GetString2(663722));
            }
            else
            {
                jb.AppendLine(StringTable.StringTable.GetString2(129678));
                jb.AppendLine(StringTable.StringTable.GetString2(294080));
                jb.AppendLine(StringTable.StringTable.GetString2(137800));
                jb.AppendLine(StringTable.StringTable.GetString2(295824));
                jb.AppendLine(StringTable.StringTable.GetString2(296292));
                jb.AppendLine(StringTable.StringTable.GetString2(664002));
                jb.AppendLine(StringTable.StringTable.GetString2(297180));
                jb.AppendLine(StringTable.StringTable.GetString2(664358));
                jb.AppendLine(StringTable.StringTable.GetString2(298006));
                jb.AppendLine(StringTable.StringTable.GetString2(133152));
                jb.AppendLine(StringTable.StringTable.GetString2(298494));
                jb.AppendLine(StringTable.StringTable.GetString2(134258));
                jb.AppendLine(StringTable.StringTable.GetString2(135558));
                jb.AppendLine(StringTable.StringTable.GetString2(136122));
                jb.AppendLine(StringTable.StringTable.GetString2(136730));
                jb.AppendLine(StringTable.StringTable.GetString2(659974));
                jb.AppendLine(StringTable.StringTable.GetString2(102530));
                jb.AppendLine(StringTable.StringTable.GetString2(663722));
            }
            // Returns the builder rather than a string, so a caller can append more before
            // converting; each call starts from an empty builder.
            return jb;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // Unlike EpClientJS, this ignores UseCustomLayOut and always yields the same six
            // lines.
            StringBuilder jb = new StringBuilder();
            jb.AppendLine(StringTable.StringTable.GetString2(142194));
            jb.AppendLine(StringTable.StringTable.GetString2(142406));
            jb.AppendLine(StringTable.StringTable.GetString2(142622));
            jb.AppendLine(StringTable.StringTable.GetString2(142844));
            jb.AppendLine(StringTable.StringTable.GetString2(104264));
            jb.AppendLine(StringTable.StringTable.GetString2(104472));
            return jb;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String EpClientAxdName() { return ""; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String ZhengShuType() { return StringTable.StringTable.GetString2(69820); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(String algType)
        {
            // The result does not depend on algType: null, empty or any other value all give 2.
            return 2;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<String, String> T_SignInfo()
        {
            // Builds a new three-entry dictionary on each call. The collection initializer calls
            // Add for each pair, so if two lookups returned the same key, construction would throw
            // ArgumentException.
            return new Dictionary<string, string>()
            {
                { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) },
                { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(661908) },
                { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(662280) }
            };
        }
    }
}
