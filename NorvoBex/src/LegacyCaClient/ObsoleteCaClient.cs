/*
 * A client marked obsolete that reports type code 0x90 and mostly returns fixed values.
 * Verification returns the same table string without reading its arguments, and the PIN check
 * returns 2 without checking anything. The control name is empty and the script-for-script builder
 * is empty. Only the script and object builders produce content, both as fixed line sequences from
 * the string table with no configuration lookup.
 */
namespace LegacyCaClient
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Text;

    [Obsolete("作废，具体咨询CA组")]
    internal class ObsoleteCaClient : NorvoBex.ALVOLIX.ALVOLIXImp
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed type code 0x90, decimal 144, distinct from the 0x89 device client.
            return 0x90;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string signValue, string sSignCert, string originData)
        {
            // signValue, sSignCert and originData are never read, so every input gets the same
            // table string back.
            try
            {
                return ResourceStrings.StringTable.uxNGTSVKIAB(0x1198);
            }
            catch (Exception)
            {
                return ResourceStrings.StringTable.uxNGTSVKIAB(0x1130);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder builder = new StringBuilder();
            // Twenty-two fixed lines are appended in order. The 0xf242 entry is also the first
            // line of the device client's script builder, but unlike that builder, no app setting
            // is spliced in here.
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x1166f8));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x116740));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0xf242));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x11af5a));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x11b18e));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x11b37e));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x11713c));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x11b4fc));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x34172));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x11b676));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x11b7a0));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x1179b6));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x117b76));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x117cf8));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x117eba));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x10cbdc));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x10ccf2));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x1181f4));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x1182bc));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x11836e));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x11844e));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x11850a));
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder builder = new StringBuilder();
            // Two fixed lines, identical on every call.
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x10ce0a));
            builder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(0x119b0e));
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder rather than null, so ToString gives an empty string.
            StringBuilder builder = new StringBuilder();
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Certificate type string taken from a single table entry.
            return ResourceStrings.StringTable.uxNGTSVKIAB(0x33b2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string userPin)
        {
            // Always 2, the same value the device client returns when its check throws. Here
            // userPin is ignored and no check takes place.
            return 2;
        }
    }
}
