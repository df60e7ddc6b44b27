/*
 * Supplies a fixed profile to the CertificateAuthorityClient6 base: each override returns a
 * constant, an empty builder, or lines looked up from StringTable by numeric key. The only
 * inherited member read is UseCustomLayOut, which EpClientJS uses to choose between two script
 * variants. Builders and dictionaries are created fresh on every call, so a caller may change a
 * returned object without affecting later calls.
 */
namespace SignatureClient2
{
    internal class CertificateClientProfile : App.ScriptBase2.CertificateAuthorityClient6
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed value: no state is consulted, so every instance reports the same code.
            return 103;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // UseCustomLayOut selects one of two sixteen-line sequences. Both start with key
            // 199042 and end with 1007528, and both use keys 268398, 268986, 269392, 269676 and
            // 269996 in the same positions (10th, 12th to 15th), so changing one of those table
            // entries changes both variants.
            if (UseCustomLayOut)
            {
                // AppendLine adds a line terminator after each entry, so the output lines appear
                // in the order of these calls.
                builder.AppendLine(StringTable.StringTable.GetString2(199042));
                builder.AppendLine(StringTable.StringTable.GetString2(265790));
                builder.AppendLine(StringTable.StringTable.GetString2(277786));
                builder.AppendLine(StringTable.StringTable.GetString2(266762));
                builder.AppendLine(StringTable.StringTable.GetString2(267114));
                builder.AppendLine(StringTable.StringTable.GetString2(256810));
                builder.AppendLine(StringTable.StringTable.GetString2(267466));
                builder.AppendLine(StringTable.StringTable.GetString2(267840));
                builder.AppendLine(StringTable.StringTable.GetString2(268104));
                builder.AppendLine(StringTable.StringTable.GetString2(268398));
                builder.AppendLine(StringTable.StringTable.GetString2(268686));
                builder.AppendLine(StringTable.StringTable.GetString2(268986));
                builder.AppendLine(StringTable.StringTable.GetString2(269392));
                builder.AppendLine(StringTable.StringTable.GetString2(269676));
                builder.AppendLine(StringTable.StringTable.GetString2(269996));
                builder.AppendLine(StringTable.StringTable.GetString2(1007528));
            }
            else
            {
                builder.AppendLine(StringTable.StringTable.GetString2(199042));
                builder.AppendLine(StringTable.StringTable.GetString2(271666));
                builder.AppendLine(StringTable.StringTable.GetString2(278404));
                builder.AppendLine(StringTable.StringTable.GetString2(272748));
                builder.AppendLine(StringTable.StringTable.GetString2(273186));
                builder.AppendLine(StringTable.StringTable.GetString2(262946));
                builder.AppendLine(StringTable.StringTable.GetString2(273630));
                builder.AppendLine(StringTable.StringTable.GetString2(274082));
                builder.AppendLine(StringTable.StringTable.GetString2(274422));
                builder.AppendLine(StringTable.StringTable.GetString2(268398));
                builder.AppendLine(StringTable.StringTable.GetString2(274794));
                builder.AppendLine(StringTable.StringTable.GetString2(268986));
                builder.AppendLine(StringTable.StringTable.GetString2(269392));
                builder.AppendLine(StringTable.StringTable.GetString2(269676));
                builder.AppendLine(StringTable.StringTable.GetString2(269996));
                builder.AppendLine(StringTable.StringTable.GetString2(1007528));
            }
            // A new builder is built on each call, so repeated calls do not accumulate text.
            return builder;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // Five lines in a fixed order, produced the same way whatever UseCustomLayOut holds.
            builder.AppendLine(StringTable.StringTable.GetString2(275236));
            builder.AppendLine(StringTable.StringTable.GetString2(275464));
            builder.AppendLine(StringTable.StringTable.GetString2(275688));
            builder.AppendLine(StringTable.StringTable.GetString2(275910));
            builder.AppendLine(StringTable.StringTable.GetString2(265148));
            return builder;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // Returns an empty string on every call.
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder rather than null, so a caller can read its length or append
            // to it without a null check.
            return new System.Text.StringBuilder();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Looked up from the string table on each call rather than cached in a field.
            return StringTable.StringTable.GetString2(69820);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            // The pin argument is not read: every call returns 2 whatever is passed, including
            // null or an empty string.
            return 2;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            // Builds a new three-entry dictionary per call. The collection initializer calls Add,
            // so if two of the key lookups returned equal strings, construction would throw
            // ArgumentException.
            return new System.Collections.Generic.Dictionary<string, string> { { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) }
                , { StringTable.StringTable.GetString2(122932) , StringTable.StringTable.GetString2(884974)}
                ,{StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(887546) }};
        }
    }
}
