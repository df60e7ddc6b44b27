using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl
    {
        /// <summary>
        /// PDF32 provides the script and markup for a second viewer plug-in. Permissions are passed
        /// to the client as flag values rather than as conditional lines.
        /// </summary>
        public class PDF32 : AbstractDoc, IPdf
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                string text = "";
                // The object markup is built twice from different table strings. Each copy gets
                // the same ObjId, width and height, and the second copy is appended after the
                // first.
                string[] obj = new string[8]
                {
                    text,
                    StringTable.StringTable.GetString2(3983888),
                    parent.ObjId,
                    StringTable.StringTable.GetString2(3984048),
                    null,
                    null,
                    null,
                    null
                };
                Unit width = Width;
                // Unit.ToString includes the unit type. For example, 100 pixels renders as "100px"
                // and 50 percent as "50%".
                obj[4] = width.ToString();
                obj[5] = StringTable.StringTable.GetString2(3500424);
                width = Height;
                obj[6] = width.ToString();
                obj[7] = StringTable.StringTable.GetString2(3984072);
                text = string.Concat(obj);
                
                string[] obj2 = new string[8]
                {
                    text,
                    StringTable.StringTable.GetString2(3984142),
                    parent.ObjId,
                    StringTable.StringTable.GetString2(3984302),
                    null,
                    null,
                    null,
                    null
                };
                width = Width;
                obj2[4] = width.ToString();
                obj2[5] = StringTable.StringTable.GetString2(3500424);
                width = Height;
                obj2[6] = width.ToString();
                obj2[7] = StringTable.StringTable.GetString2(3984072);
                text = string.Concat(obj2);
                return text;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder stringBuilder = new StringBuilder();
                // These eight lines are emitted on every call, whatever the permissions are.
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(3984326));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(3803532));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(3984390));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(3804276));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(3804436));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(3984528));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(3803264));
                stringBuilder.AppendLine(StringTable.StringTable.GetString2(3804754));
                // bool.ToString gives "True" or "False" with a capital letter. The replacements at
                // the end of the method act on the whole output, including these values.
                stringBuilder.Append(StringTable.StringTable.GetString2(3553586) + parent.CanOpenCloseFile.ToString() + StringTable.StringTable.GetString2(3515914));
                // The same CanOpenCloseFile value is written into four separate settings. Changing
                // one permission source therefore changes all four.
                stringBuilder.Append(StringTable.StringTable.GetString2(3553638) + parent.CanOpenCloseFile.ToString() + StringTable.StringTable.GetString2(3515914));
                stringBuilder.Append(StringTable.StringTable.GetString2(3804874) + parent.CanOpenCloseFile.ToString() + StringTable.StringTable.GetString2(3515914));
                stringBuilder.Append(StringTable.StringTable.GetString2(3804926) + parent.CanOpenCloseFile.ToString() + StringTable.StringTable.GetString2(3515914));
                stringBuilder.Append(StringTable.StringTable.GetString2(3553756) + parent.CanPrintFile.ToString() + StringTable.StringTable.GetString2(3515914));
                stringBuilder.Append(StringTable.StringTable.GetString2(3804978) + parent.CanSignFile.ToString() + StringTable.StringTable.GetString2(3515914));
                stringBuilder.Append(StringTable.StringTable.GetString2(3553808) + parent.CanSignFile.ToString() + StringTable.StringTable.GetString2(3515914));
                // This segment carries no permission value and is always emitted between the sign
                // settings and the remark settings.
                stringBuilder.Append(StringTable.StringTable.GetString2(3553970));
                stringBuilder.Append(StringTable.StringTable.GetString2(3554200) + parent.CanRemarkFile.ToString() + StringTable.StringTable.GetString2(3515914));
                stringBuilder.Append(StringTable.StringTable.GetString2(3805194) + parent.CanRemarkFile.ToString() + StringTable.StringTable.GetString2(3515914));
                stringBuilder.Append(StringTable.StringTable.GetString2(3805248) + parent.CanRemarkFile.ToString() + StringTable.StringTable.GetString2(3515914));
                stringBuilder.Append(StringTable.StringTable.GetString2(3805302) + parent.CanRemarkFile.ToString() + StringTable.StringTable.GetString2(3515914));
                // The replacements run only after every fragment has been appended, and in this
                // order. The second replacement sees the output of the first, so swapping them can
                // change the result.
                return stringBuilder.ToString().Replace(StringTable.StringTable.GetString2(591690), StringTable.StringTable.GetString2(132)).Replace(StringTable.StringTable.GetString2(3501694), StringTable.StringTable.GetString2(3501708));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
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
                return StringTable.StringTable.GetString2(3521588) + parent.ObjId + StringTable.StringTable.GetString2(3628338) + parent.ObjId + StringTable.StringTable.GetString2(3805356);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder stringBuilder = new StringBuilder();
                // Same per-control ID prefix as in PDF31. The last two lines share their table
                // entries with PDF31.
                stringBuilder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3806096));
                stringBuilder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3984710));
                stringBuilder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3806752));
                stringBuilder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3807226));
                stringBuilder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3807692));
                stringBuilder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3807886));
                stringBuilder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3808036));
                stringBuilder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3808174));
                stringBuilder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3514862));
                stringBuilder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3515220));
                return stringBuilder.ToString();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public System.Text.StringBuilder CreateJSObject()
            {
                return new System.Text.StringBuilder();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                // For this viewer, HasSeal returns false for every path and never opens the file.
                return false;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string strLicenseKey)
            {
                // The result is a fixed table string and does not depend on idx or the licence
                // key.
                return StringTable.StringTable.GetString2(81660);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // The second key is the one PDF31 also fills. Here it maps to an empty string.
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
