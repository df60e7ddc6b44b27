/*
 * Builds the embedding markup and startup script for the PDF33 document kind of EpDocShowCtl.
 * CreateObjScript joins table strings with the parent's ObjId, size and PDFTip. InitScript renders
 * the open/close and print flags as text and picks fixed strings for signing and remarks. When an
 * application setting is present, it adds three more entries; it reads that setting into a field
 * on each call before ending with the same two Replace passes as PDF32.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl
    {
        public partial class PDF33 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Holds the setting read by the latest InitScript call, which reassigns it every time
            /// before reading it. It is null when the setting is absent.
            /// </summary>
            private string configuredValue;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // Nine parts joined in order: opening text, ObjId, a key, width, the separator
                // 3500424, height, a key, parent.PDFTip, then closing text. A null PDFTip adds
                // nothing, because string.Concat treats null as empty.
                string[] htmlParts = new string[9]
                {
                    StringTable.StringTable.GetString2(3500268),
                    parent.ObjId,
                    StringTable.StringTable.GetString2(3515512),
                    null,
                    null,
                    null,
                    null,
                    null,
                    null
                };
                Unit width = Width;
                htmlParts[3] = width.ToString();
                htmlParts[4] = StringTable.StringTable.GetString2(3500424);
                width = Height;
                htmlParts[5] = width.ToString();
                htmlParts[6] = StringTable.StringTable.GetString2(3515640);
                htmlParts[7] = parent.PDFTip;
                htmlParts[8] = StringTable.StringTable.GetString2(3515660);
                return string.Concat(htmlParts);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder script = new StringBuilder();
                script.Append(StringTable.StringTable.GetString2(3749258) + parent.CanOpenCloseFile.ToString() + StringTable.StringTable.GetString2(3515914));
                script.Append(StringTable.StringTable.GetString2(3515864) + parent.CanPrintFile.ToString() + StringTable.StringTable.GetString2(3515914));
                // Signing does not emit its flag value. Each of the two CanSignFile checks picks
                // one string from its own fixed pair.
                if (parent.CanSignFile)
                {
                    script.Append(StringTable.StringTable.GetString2(3984906));
                }
                else
                {
                    script.Append(StringTable.StringTable.GetString2(3984946));
                }
                if (parent.CanSignFile)
                {
                    script.Append(StringTable.StringTable.GetString2(3515972));
                }
                else
                {
                    script.Append(StringTable.StringTable.GetString2(3516012));
                }
                // The test is negated, so the first string here is the one used when remarks are
                // not allowed.
                if (!parent.CanRemarkFile)
                {
                    script.Append(StringTable.StringTable.GetString2(3516052));
                }
                else
                {
                    script.Append(StringTable.StringTable.GetString2(3516114));
                }
                this.configuredValue = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1590006)];
                // A missing key (null) or an empty value skips all three entries. A present value
                // is placed between two fixed strings.
                if (!string.IsNullOrEmpty(this.configuredValue))
                {
                    script.Append(StringTable.StringTable.GetString2(3516174) + this.configuredValue + StringTable.StringTable.GetString2(3386400));
                    script.Append(StringTable.StringTable.GetString2(3516216));
                    script.Append(StringTable.StringTable.GetString2(3516268));
                }
                // Always appended last, after any setting-driven entries. The Replace passes that
                // follow also run over the setting value.
                script.Append(StringTable.StringTable.GetString2(3816140));
                return script.ToString().Replace(StringTable.StringTable.GetString2(591690), StringTable.StringTable.GetString2(132)).Replace(StringTable.StringTable.GetString2(3501694), StringTable.StringTable.GetString2(3501708));
            }
        }
    }
}
