/*
 * Builds the certificate-authority client for type 73 by overriding the base client's hooks with
 * fixed values and with script text. EpClientJS and EpClientObj build their output one line per
 * StringTable.GetString2 entry, so the order of the calls sets the order of the lines. Only
 * EpClientJS reads state: it uses the inherited UseCustomLayOut flag to choose between two entry
 * sequences. Every other override returns a constant, and no member keeps state between calls.
 */
namespace CaClient4
{
    /// <summary>
    /// Any hook not overridden here keeps the behaviour of CertificateAuthorityClient6.
    /// </summary>
    internal class CaCertificateClient : CertificateBridge47.CertificateAuthorityClient6
    {
        //JS: 认证类型必须是73
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override
            int CAType()
        {
            // 73 is a literal, so every caller that reads CAType sees this exact number.
            return 73;
        }

        //JS:需要同步调用的js代码
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override
            System.Text.StringBuilder
            EpClientJS()
        {
            var sb = new System.Text.StringBuilder();

            // Each branch appends 18 entries. They share the first entry, the ninth (133152) and
            // the last seven (134258 to 137044), and differ only in positions 2 to 8 and 10 to 11.
            // A change to a shared entry must therefore be made in both branches.
            if (UseCustomLayOut)
            {
                sb.AppendLine(StringTable.StringTable.GetString2(129678));
                sb.AppendLine(StringTable.StringTable.GetString2(129958));
                sb.AppendLine(StringTable.StringTable.GetString2(130352));
                sb.AppendLine(StringTable.StringTable.GetString2(131374));
                sb.AppendLine(StringTable.StringTable.GetString2(131750));
                sb.AppendLine(StringTable.StringTable.GetString2(132188));
                sb.AppendLine(StringTable.StringTable.GetString2(132466));
                sb.AppendLine(StringTable.StringTable.GetString2(132888));
                sb.AppendLine(StringTable.StringTable.GetString2(133152));
                sb.AppendLine(StringTable.StringTable.GetString2(133440));
                sb.AppendLine(StringTable.StringTable.GetString2(133850));
                sb.AppendLine(StringTable.StringTable.GetString2(134258));
                sb.AppendLine(StringTable.StringTable.GetString2(134700));
                sb.AppendLine(StringTable.StringTable.GetString2(135112));
                sb.AppendLine(StringTable.StringTable.GetString2(135558));
                sb.AppendLine(StringTable.StringTable.GetString2(136122));
                sb.AppendLine(StringTable.StringTable.GetString2(136730));
                sb.AppendLine(StringTable.StringTable.GetString2(137044));
            }
            else
            {
                sb.AppendLine(StringTable.StringTable.GetString2(129678));
                sb.AppendLine(StringTable.StringTable.GetString2(137324));
                sb.AppendLine(StringTable.StringTable.GetString2(137800));
                sb.AppendLine(StringTable.StringTable.GetString2(138910));
                sb.AppendLine(StringTable.StringTable.GetString2(139378));
                sb.AppendLine(StringTable.StringTable.GetString2(139916));
                sb.AppendLine(StringTable.StringTable.GetString2(140288));
                sb.AppendLine(StringTable.StringTable.GetString2(140788));
                sb.AppendLine(StringTable.StringTable.GetString2(133152));
                sb.AppendLine(StringTable.StringTable.GetString2(141130));
                sb.AppendLine(StringTable.StringTable.GetString2(141620));
                sb.AppendLine(StringTable.StringTable.GetString2(134258));
                sb.AppendLine(StringTable.StringTable.GetString2(134700));
                sb.AppendLine(StringTable.StringTable.GetString2(135112));
                sb.AppendLine(StringTable.StringTable.GetString2(135558));
                sb.AppendLine(StringTable.StringTable.GetString2(136122));
                sb.AppendLine(StringTable.StringTable.GetString2(136730));
                sb.AppendLine(StringTable.StringTable.GetString2(137044));
            }

            // The caller gets the builder itself, not a string, and may keep appending before
            // converting it.
            return sb;

        }

        //JS:需要异步调用的js代码
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override
            System.Text.StringBuilder
            EpClientObj()
        {
            var sb = new System.Text.StringBuilder();

            // Unlike EpClientJS, this does not read UseCustomLayOut, so both layouts get the same
            // five lines.
            sb.AppendLine(StringTable.StringTable.GetString2(142194));
            sb.AppendLine(StringTable.StringTable.GetString2(142406));
            sb.AppendLine(StringTable.StringTable.GetString2(142622));
            sb.AppendLine(StringTable.StringTable.GetString2(142844));
            sb.AppendLine(StringTable.StringTable.GetString2(113762));

            return sb;
        }

        //JS: OCX控件名
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override
            string EpClientAxdName()
        {
            // An empty name is returned, so this client supplies no control name.
            return "";
        }

        //JS:需要异步调用的js代码
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override
            System.Text.StringBuilder
            EpClientJS4JS()
        {
            // Each call gets a new empty builder, so anything a caller appends never carries over
            // to later calls.
            return new System.Text.StringBuilder();
        }

        //Code: 证书中所包含的相关信息
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override
            string ZhengShuType()
        {
            return "Ca";
        }

        //CA中，用户的PIN验证方式
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override
            int CheckUserPin(string pin)
        {
            // pin is never read, so any input, including null or empty, yields Success.
            return (int)CheckResultEnum.Success;
        }
    }

}
