/*
 * Produces markup and script fragments for the PDF32 document kind of EpDocShowCtl.
 * CreateObjScript emits two sized fragments tied to the parent's ObjId. InitScript renders the
 * parent's permission flags as text after a block of fixed lines. FunctionScript and SignEvent
 * splice the parent's ID or ObjId between table strings. The remaining members return fixed values
 * and read no file. Almost every literal comes from the string table by numeric key, so the output
 * text itself lives there.
 */
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl
    {
        /// <summary>
        /// Unlike PDF31, this class defines CreateObjScript itself and is not declared partial.
        /// </summary>
        public class PDF32 : AbstractDoc, IPdf
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // html starts empty and is passed as the first element of each array. The result
                // is therefore the first fragment immediately followed by the second.
                string html = "";
                string[] firstParts = new string[8]
                {
                    html,
                    StringTable.StringTable.GetString2(3983888),
                    parent.ObjId,
                    StringTable.StringTable.GetString2(3984048),
                    null,
                    null,
                    null,
                    null
                };
                // width is a scratch copy reused to hold Height. Unit.ToString renders the unit
                // type, so Unit.Pixel(300) gives "300px" and Unit.Percentage(100) gives "100%".
                Unit width = Width;
                firstParts[4] = width.ToString();
                // The separator key 3500424 between width and height is the same one PDF33's
                // CreateObjScript uses.
                firstParts[5] = StringTable.StringTable.GetString2(3500424);
                width = Height;
                firstParts[6] = width.ToString();
                firstParts[7] = StringTable.StringTable.GetString2(3984072);
                html = string.Concat(firstParts);
                
                // The second fragment mirrors the first's layout and sizes. Only its two opening
                // keys differ, and it ends with the same closing key 3984072.
                string[] secondParts = new string[8]
                {
                    html,
                    StringTable.StringTable.GetString2(3984142),
                    parent.ObjId,
                    StringTable.StringTable.GetString2(3984302),
                    null,
                    null,
                    null,
                    null
                };
                width = Width;
                secondParts[4] = width.ToString();
                secondParts[5] = StringTable.StringTable.GetString2(3500424);
                width = Height;
                secondParts[6] = width.ToString();
                secondParts[7] = StringTable.StringTable.GetString2(3984072);
                html = string.Concat(secondParts);
                return html;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                // Eight fixed lines come first, each ended with a line break. The flag entries
                // after them use Append, so they run together unless their table text carries its
                // own breaks.
                StringBuilder script = new StringBuilder();
                script.AppendLine(StringTable.StringTable.GetString2(3984326));
                script.AppendLine(StringTable.StringTable.GetString2(3803532));
                script.AppendLine(StringTable.StringTable.GetString2(3984390));
                script.AppendLine(StringTable.StringTable.GetString2(3804276));
                script.AppendLine(StringTable.StringTable.GetString2(3804436));
                script.AppendLine(StringTable.StringTable.GetString2(3984528));
                script.AppendLine(StringTable.StringTable.GetString2(3803264));
                script.AppendLine(StringTable.StringTable.GetString2(3804754));
                // Each flag entry is a prefix, then bool.ToString(), then the shared suffix
                // 3515914. A flag therefore renders as capitalised "True" or "False".
                // CanOpenCloseFile feeds four entries, CanPrintFile one, CanSignFile two and
                // CanRemarkFile four.
                script.Append(StringTable.StringTable.GetString2(3553586) + parent.CanOpenCloseFile.ToString() + StringTable.StringTable.GetString2(3515914));
                script.Append(StringTable.StringTable.GetString2(3553638) + parent.CanOpenCloseFile.ToString() + StringTable.StringTable.GetString2(3515914));
                script.Append(StringTable.StringTable.GetString2(3804874) + parent.CanOpenCloseFile.ToString() + StringTable.StringTable.GetString2(3515914));
                script.Append(StringTable.StringTable.GetString2(3804926) + parent.CanOpenCloseFile.ToString() + StringTable.StringTable.GetString2(3515914));
                script.Append(StringTable.StringTable.GetString2(3553756) + parent.CanPrintFile.ToString() + StringTable.StringTable.GetString2(3515914));
                script.Append(StringTable.StringTable.GetString2(3804978) + parent.CanSignFile.ToString() + StringTable.StringTable.GetString2(3515914));
                script.Append(StringTable.StringTable.GetString2(3553808) + parent.CanSignFile.ToString() + StringTable.StringTable.GetString2(3515914));
                // The only entry among the flags that carries no value. It is emitted whatever the
                // permissions and sits between the sign and remark entries.
                script.Append(StringTable.StringTable.GetString2(3553970));
                script.Append(StringTable.StringTable.GetString2(3554200) + parent.CanRemarkFile.ToString() + StringTable.StringTable.GetString2(3515914));
                script.Append(StringTable.StringTable.GetString2(3805194) + parent.CanRemarkFile.ToString() + StringTable.StringTable.GetString2(3515914));
                script.Append(StringTable.StringTable.GetString2(3805248) + parent.CanRemarkFile.ToString() + StringTable.StringTable.GetString2(3515914));
                script.Append(StringTable.StringTable.GetString2(3805302) + parent.CanRemarkFile.ToString() + StringTable.StringTable.GetString2(3515914));
                // Both Replace passes run over the whole assembled text, fixed lines and flag
                // values alike. The second pass sees the first pass's output. PDF33's InitScript
                // ends with the same pair of passes.
                return script.ToString().Replace(StringTable.StringTable.GetString2(591690), StringTable.StringTable.GetString2(132)).Replace(StringTable.StringTable.GetString2(3501694), StringTable.StringTable.GetString2(3501708));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                // As in PDF31, the open and close scripts take no parent and are the same for
                // every instance; only the table keys differ.
                return StringTable.StringTable.GetString2(3628142);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                return StringTable.StringTable.GetString2(3509030);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string SignEvent(EpDocShowCtl parent)
            {
                // Keeps PDF31's opening key 3521588 and its layout of ObjId appearing twice. The
                // two later keys are specific to this class.
                return StringTable.StringTable.GetString2(3521588) + parent.ObjId + StringTable.StringTable.GetString2(3628338) + parent.ObjId + StringTable.StringTable.GetString2(3805356);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder script = new StringBuilder();
                // Ten entries, each prefixed by parent.ID and ended with a line break. All use
                // AppendLine, unlike PDF31's version.
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3806096));
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3984710));
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3806752));
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3807226));
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3807692));
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3807886));
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3808036));
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3808174));
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3514862));
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3515220));
                return script.ToString();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public System.Text.StringBuilder CreateJSObject()
            {
                return new System.Text.StringBuilder();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                return false;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string strLicenseKey)
            {
                return StringTable.StringTable.GetString2(81660);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // Returns two entries. Key 3515498, which PDF31 fills with a joined pair of
                // strings, maps here to an empty string. Key 3515466 appears only in this class.
                return new Dictionary<string, string>
                {
                    {
                        StringTable.StringTable.GetString2(3515466),
                        StringTable.StringTable.GetString2(3984894)
                    },
                    {
                        StringTable.StringTable.GetString2(3515498),
                        ""
                    }
                };
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                return "";
            }
        }
    }
}
