/*
 * Supplies one certificate authority variant's client-side script text by overriding the hooks of
 * CertificateAuthorityClient6. Each override returns either a fixed value or a StringBuilder
 * filled from StringTable.GetString2 lookups by numeric key, one fragment per line in a set order.
 * EpClientJS also splices in a control prefix read from application settings. No member keeps
 * state between calls, so each builder method returns a fresh StringBuilder.
 */
namespace ClientScripts2
{
    internal class ScriptProvider : App.ScriptBase2.CertificateAuthorityClient6
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Constant type code, returned unchanged and not used anywhere else in this class.
            return 206;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            // Read once and reused in both spliced lines below; if the setting is missing, the
            // AppSettings indexer yields null, string concatenation treats it as empty, and those
            // lines are emitted without any prefix.
            string controlPrefix = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(2345988)];
            // AppendLine adds each fragment followed by the platform newline, so the order of
            // these calls is the order of the emitted text.
            s.AppendLine(StringTable.StringTable.GetString2(199042));
            s.AppendLine(StringTable.StringTable.GetString2(271666));
            s.AppendLine(StringTable.StringTable.GetString2(278404));
            s.AppendLine(StringTable.StringTable.GetString2(272748));
            s.AppendLine(StringTable.StringTable.GetString2(273186));
            s.AppendLine(StringTable.StringTable.GetString2(1452288) + controlPrefix + StringTable.StringTable.GetString2(1601176) + controlPrefix + StringTable.StringTable.GetString2(1601334));
            s.AppendLine(StringTable.StringTable.GetString2(273630));
            s.AppendLine(StringTable.StringTable.GetString2(1370616) + controlPrefix + StringTable.StringTable.GetString2(1601176) + controlPrefix + StringTable.StringTable.GetString2(1601682));
            s.AppendLine(StringTable.StringTable.GetString2(274422));
            s.AppendLine(StringTable.StringTable.GetString2(268398));
            s.AppendLine(StringTable.StringTable.GetString2(274794));
            s.AppendLine(StringTable.StringTable.GetString2(268986));
            s.AppendLine(StringTable.StringTable.GetString2(269392));
            s.AppendLine(StringTable.StringTable.GetString2(269676));
            s.AppendLine(StringTable.StringTable.GetString2(269996));
            s.AppendLine(StringTable.StringTable.GetString2(884276));
            return s;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientObj()
        {
            // Builds a separate five-line fragment with no configuration input.
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            s.AppendLine(StringTable.StringTable.GetString2(275236));
            s.AppendLine(StringTable.StringTable.GetString2(275464));
            s.AppendLine(StringTable.StringTable.GetString2(275688));
            s.AppendLine(StringTable.StringTable.GetString2(275910));
            s.AppendLine(StringTable.StringTable.GetString2(265148));
            return s;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            return s;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Looked up on every call rather than cached.
            return StringTable.StringTable.GetString2(69820);
        }
    }
}
