using System;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl
    {
        /// <summary>
        /// 印章管理H5 - 用来进行快捷签章(签章按钮直接弹出盖章对话框，选印进行签章， --- 弹出框上有 列表区和预览区 及 优化后的签章按钮)
        /// </summary>
        public partial class PDF91 : AbstractDoc
        {
            #region 抽象方法

            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                return "<object id=\"" + parent.ObjId
                    + "\" width=\"" + Width + "\" height=\"" + Height + "\">" + parent.PDFTip + "</object>";
            }

            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder initBlock = new StringBuilder();
                // The C# bool becomes "true" or "false" inside a JavaScript ternary, which selects
                // "1" or "0" at runtime. The backslash doubling that follows does not touch this
                // text.
                initBlock.Append("\t_pdf91.iAEnabled = " + parent.CanSignFile.ToString().ToLowerInvariant() + " ? \"1\" : \"0\";\r\n\t\t");
                return initBlock.ToString().Replace("[;view;]", " ").Replace("\\", "\\\\");
            }

            #endregion
        }//class
    }//outter class
}//namespace
