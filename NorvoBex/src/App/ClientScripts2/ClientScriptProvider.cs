/*
 * Supplies a certificate-authority adapter whose overrides return the type code 100 and
 * client-side text. Every string comes from StringTable.StringTable.GetString2 by a numeric key.
 * EpClientJS and EpClientObj gather those strings line by line into a StringBuilder. The name,
 * type and sign-info members return single strings or a small dictionary built from the same
 * table.
 */
using System.Text;

namespace App.ClientScripts2
{
    class ClientScriptProvider : CertSignerProvider.CertAuthorityAdapter
    {
        /// <summary>
        /// Constant type code for this adapter, the same on every call.
        /// </summary>
        public override int CAType() => 100;

        /// <summary>
        /// Builds an 18-line script whose lines are appended in a fixed order, so reordering the
        /// calls reorders the emitted script.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            var script = new StringBuilder();
            // Both branches share their first three lines, their twelfth line and their last five
            // lines. Only the middle lines differ with the layout choice.
            if (UseCustomLayOut)
            {
                script.AppendLine(StringTable.StringTable.GetString2(502272));
                script.AppendLine(StringTable.StringTable.GetString2(502300));
                script.AppendLine(StringTable.StringTable.GetString2(502510));
                script.AppendLine(StringTable.StringTable.GetString2(523134));
                script.AppendLine(StringTable.StringTable.GetString2(503316));
                script.AppendLine(StringTable.StringTable.GetString2(504154));
                script.AppendLine(StringTable.StringTable.GetString2(504654));
                script.AppendLine(StringTable.StringTable.GetString2(523660));
                script.AppendLine(StringTable.StringTable.GetString2(398994));
                script.AppendLine(StringTable.StringTable.GetString2(524104));
                script.AppendLine(StringTable.StringTable.GetString2(505876));
                script.AppendLine(StringTable.StringTable.GetString2(329266));
                script.AppendLine(StringTable.StringTable.GetString2(506402));
                script.AppendLine(StringTable.StringTable.GetString2(507042));
                script.AppendLine(StringTable.StringTable.GetString2(507518));
                script.AppendLine(StringTable.StringTable.GetString2(508076));
                script.AppendLine(StringTable.StringTable.GetString2(508668));
                script.AppendLine(StringTable.StringTable.GetString2(524324));
            }
            else
            {
                script.AppendLine(StringTable.StringTable.GetString2(502272));
                script.AppendLine(StringTable.StringTable.GetString2(502300));
                script.AppendLine(StringTable.StringTable.GetString2(502510));
                script.AppendLine(StringTable.StringTable.GetString2(509640));
                script.AppendLine(StringTable.StringTable.GetString2(510252));
                script.AppendLine(StringTable.StringTable.GetString2(511276));
                script.AppendLine(StringTable.StringTable.GetString2(511890));
                script.AppendLine(StringTable.StringTable.GetString2(512504));
                script.AppendLine(StringTable.StringTable.GetString2(513040));
                script.AppendLine(StringTable.StringTable.GetString2(524838));
                script.AppendLine(StringTable.StringTable.GetString2(513748));
                script.AppendLine(StringTable.StringTable.GetString2(329266));
                script.AppendLine(StringTable.StringTable.GetString2(514372));
                script.AppendLine(StringTable.StringTable.GetString2(507042));
                script.AppendLine(StringTable.StringTable.GetString2(507518));
                script.AppendLine(StringTable.StringTable.GetString2(508076));
                script.AppendLine(StringTable.StringTable.GetString2(508668));
                script.AppendLine(StringTable.StringTable.GetString2(524324));
            }
            // Returns the builder itself rather than a string, so a caller can keep appending
            // before converting it.
            return script;
        }

        /// <summary>
        /// Two table lines, each appended with a trailing line break.
        /// </summary>
        public override System.Text.StringBuilder EpClientObj()
        {
            var script = new StringBuilder();
            script.AppendLine(StringTable.StringTable.GetString2(515180));
            script.AppendLine(StringTable.StringTable.GetString2(515394));
            return script;
        }

        public override string EpClientAxdName() => StringTable.StringTable.GetString2(503930);

        /// <summary>
        /// Always returns an empty builder, so appending its result adds nothing.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string ZhengShuType() => StringTable.StringTable.GetString2(69820);

        /// <summary>
        /// The PIN argument is never read. Every call returns 2 whatever is passed, including null
        /// or an empty string.
        /// </summary>
        public override int CheckUserPin(string PIN) => 2;

        /// <summary>
        /// A new dictionary is built on each call, so a caller that changes it does not affect
        /// later calls. The collection initializer uses Add, so if two of the three keys resolved
        /// to the same string, construction would throw ArgumentException.
        /// </summary>
        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo() => new System.Collections.Generic.Dictionary<string, string>()
        {
            { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) },
            { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(515616) },
            { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(518860) }
        };
    }
}
