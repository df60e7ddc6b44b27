/*
 * Supplies fixed client-side fragments and answers for one certificate provider by overriding
 * CaCertificateProvider3 members with constant results. EpClientJS picks one of two sequences of
 * string-table lines based on the inherited UseCustomLayOut flag. EpClientObj emits fixed OBJECT
 * element markup. The remaining overrides return constant codes, empty values or a three-entry
 * dictionary. No state is kept here, and every call builds a new result, so a caller's changes to
 * a returned builder or dictionary never reach another call.
 */
using System.Collections.Generic;
using System.Text;
using NorvoBex;

namespace CaClientProviders
{
    /// <summary>
    /// Derives from the nested CaCertificateProvider3 type of CertificateClient4 and reads only the
    /// inherited UseCustomLayOut flag, in EpClientJS.
    /// </summary>
    internal class DefaultCaProvider : CertificateClient4.CaCertificateProvider3
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override int CAType()
        {
            // Returns the fixed code 157, distinct from the 146 that ComDeviceCaProvider returns,
            // so each provider reports its own type code.
            return 157;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();

            // Each branch appends 23 lines, each entry written as its own line by AppendLine. The
            // first seven entries, entry 707750 in sixteenth place and the last six entries are
            // the same in both. Only the eight entries after the seventh and the one right after
            // 707750 depend on UseCustomLayOut. Keep both orders aligned when editing.
            if (UseCustomLayOut)
            {
                sb.AppendLine(StringTable.StringTable.GetString2(195938));
                sb.AppendLine(StringTable.StringTable.GetString2(196114));
                sb.AppendLine(StringTable.StringTable.GetString2(196562));
                sb.AppendLine(StringTable.StringTable.GetString2(197216));
                sb.AppendLine(StringTable.StringTable.GetString2(197914));
                sb.AppendLine(StringTable.StringTable.GetString2(198626));
                sb.AppendLine(StringTable.StringTable.GetString2(199042));
                sb.AppendLine(StringTable.StringTable.GetString2(1142884));
                sb.AppendLine(StringTable.StringTable.GetString2(1143262));
                sb.AppendLine(StringTable.StringTable.GetString2(1143638));
                sb.AppendLine(StringTable.StringTable.GetString2(1143916));
                sb.AppendLine(StringTable.StringTable.GetString2(1144192));
                sb.AppendLine(StringTable.StringTable.GetString2(1144588));
                sb.AppendLine(StringTable.StringTable.GetString2(1183754));
                sb.AppendLine(StringTable.StringTable.GetString2(1144826));
                sb.AppendLine(StringTable.StringTable.GetString2(707750));
                sb.AppendLine(StringTable.StringTable.GetString2(1145458));
                sb.AppendLine(StringTable.StringTable.GetString2(203464));
                sb.AppendLine(StringTable.StringTable.GetString2(203866));
                sb.AppendLine(StringTable.StringTable.GetString2(204302));
                sb.AppendLine(StringTable.StringTable.GetString2(204862));
                sb.AppendLine(StringTable.StringTable.GetString2(205220));
                sb.AppendLine(StringTable.StringTable.GetString2(102530));
            }
            else
            {
                sb.AppendLine(StringTable.StringTable.GetString2(195938));
                sb.AppendLine(StringTable.StringTable.GetString2(196114));
                sb.AppendLine(StringTable.StringTable.GetString2(196562));
                sb.AppendLine(StringTable.StringTable.GetString2(197216));
                sb.AppendLine(StringTable.StringTable.GetString2(197914));
                sb.AppendLine(StringTable.StringTable.GetString2(198626));
                sb.AppendLine(StringTable.StringTable.GetString2(199042));
                sb.AppendLine(StringTable.StringTable.GetString2(199270));
                sb.AppendLine(StringTable.StringTable.GetString2(199726));
                sb.AppendLine(StringTable.StringTable.GetString2(200182));
                sb.AppendLine(StringTable.StringTable.GetString2(200554));
                sb.AppendLine(StringTable.StringTable.GetString2(200924));
                sb.AppendLine(StringTable.StringTable.GetString2(201414));
                sb.AppendLine(StringTable.StringTable.GetString2(1195268));
                sb.AppendLine(StringTable.StringTable.GetString2(202042));
                sb.AppendLine(StringTable.StringTable.GetString2(707750));
                sb.AppendLine(StringTable.StringTable.GetString2(203008));
                sb.AppendLine(StringTable.StringTable.GetString2(203464));
                sb.AppendLine(StringTable.StringTable.GetString2(203866));
                sb.AppendLine(StringTable.StringTable.GetString2(204302));
                sb.AppendLine(StringTable.StringTable.GetString2(204862));
                sb.AppendLine(StringTable.StringTable.GetString2(205220));
                sb.AppendLine(StringTable.StringTable.GetString2(102530));
            }
            // A new builder is created on each call, so text appended to one result never shows up
            // in another.
            return sb;

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // The three literal lines declare one OBJECT element with a fixed class id and a
            // single PARAM. The spacing inside the literals is copied into the output as it
            // stands.
            sb.AppendLine("<OBJECT ID=\"DEVICE_ORACLEKEY\" CLASSID=\"CLSID:E2C77848-2F45-4880-BD80-46C686C47BC8\" >");
            sb.AppendLine("                            <PARAM NAME=\"appname\" VALUE=\"DEVICE_ORACLEKEY.ocx\">   ");
            sb.AppendLine("                    </OBJECT>");

            return sb;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override StringBuilder EpClientJS4JS()
        {
            // This provider adds no extra script and returns an empty builder rather than null.
            return new StringBuilder();


        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string EpClientAxdName()
        {
            // Returns an empty string, not null.
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string ZhengShuType()
        {
            // Both providers return the same string-table entry 69820 here.
            return StringTable.StringTable.GetString2(69820);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override int CheckUserPin(string pin)
        {
            // Ignores the pin and always returns 2. ComDeviceCaProvider returns the same code when
            // its device check throws.
            return 2;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override int GetCerType()
        {
            // Returns 1, as ComDeviceCaProvider does.
            return 1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override Dictionary<string, string> T_SignInfo()
        {

            // Builds a new three-entry dictionary on each call. The keys 122908, 122932 and 125756
            // and the first value 122920 match ComDeviceCaProvider; only the second and third
            // values differ. The looked-up keys must stay distinct, because a duplicate would make
            // the collection initializer's Add throw ArgumentException.
            return new Dictionary<string, string>()
            {
                {StringTable.StringTable.GetString2(122908),          StringTable.StringTable.GetString2(122920)},
                {StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(2235532)},
                {StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(2237512)}
            };
        }

    }
}
