/*
 * Produces markup and scripts for another ActiveX document control; this class derives from
 * AbstractDoc only and does not implement IPdf. CreateObjScript emits the object tag. InitScript
 * records the parent's ObjId and builds a rule string that lists the enabled modules and the
 * disabled modules according to the parent's permissions. OpenScript reads the ObjId that
 * InitScript stored, so InitScript must run first on the same instance; otherwise the stored id is
 * empty. CloseScript returns an empty string, and FunctionScript joins six ID-prefixed table
 * entries without separators.
 */
namespace Alvorio.ZTB.WebControls
{
    using System.Collections.Generic;
    using System.Xml.Xsl;
    using System.Xml.XPath;
    using System.Text;
    using System.Runtime.CompilerServices;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using Alvorio.ZTB.WebControls;

    public partial class EpDocShowCtl
    {
        /// <summary>
        /// 中文之星     
        /// </summary>
        public class PDF84 : AbstractDoc
        {

            #region 第二版签章接口方法
            /// <summary>
            /// 初始化脚本
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // Width and Height are written with Unit.ToString. The two trailing table strings
                // finish the tag after the height value.
                return "<object id=\"" + parent.ObjId + "\" classid=\"clsid:AF2C1876-671F-49FD-9A83-AA466062FCF4\" " + " width=\"" + Width.ToString() + "\" height=\"" + Height.ToString() + StringTable.StringTable.GetString2(4299892) + StringTable.StringTable.GetString2(4405716);
            }
            #endregion

            #region 第三版签章接口方法
            /// <summary>
            /// InitScript writes this field and OpenScript reads it. It holds "" from the
            /// constructor until InitScript runs.
            /// </summary>
            private string objId;
            #endregion

            /// <summary>
            /// 初始化脚本
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                this.objId = parent.ObjId; //第三版签章接口方法

                // funlist collects the enabled modules and deslist the disabled ones. For example,
                // if open/close is allowed, printing is disallowed and signing is disallowed,
                // funlist is "DocFile", deslist is "UserInfo,Common,Sign" and strDeText is "Sign".
                List<string> funlist = new List<string>();
                List<string> deslist = new List<string>();
                StringBuilder scripbuilder = new StringBuilder();

                string strDeText = "";

                deslist.Add("UserInfo");      //文档信息--也是基础的，不进行控制
                deslist.Add("Common");        //公共操作模块--文档属性、基础的文档显示功能
                if (parent.CanOpenCloseFile)
                {
                    funlist.Add("DocFile");   //打开、保存模块
                }
                if (parent.CanPrintFile)
                {
                    funlist.Add("Print");     //打印功能模块
                    funlist.Add("PrintLock"); //锁定状态下的打印功能，不建议开放
                }
                if (!parent.CanSignFile)
                {
                    deslist.Add("Sign");      //盖章模块
                    strDeText = "Sign";
                }

                // string.Join on an empty list gives "", so with no permissions granted the
                // enabled-module part of the rule is empty. strDeText stays "" unless signing is
                // disallowed.
                string strRule = StringTable.StringTable.GetString2(4405850) + string.Join(",", funlist.ToArray()) + StringTable.StringTable.GetString2(4405922) + string.Join(",", deslist.ToArray()) + StringTable.StringTable.GetString2(4405944) + strDeText;
                scripbuilder.Append(StringTable.StringTable.GetString2(4405964) + strRule + StringTable.StringTable.GetString2(3386400));
                return scripbuilder.ToString();
            }

            /// <summary>
            /// 打开OFFICE
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                // The stored objId sits between two table prefixes and a suffix. If InitScript has
                // not yet run on this instance, the id is an empty string.
                return StringTable.StringTable.GetString2(4405990) + StringTable.StringTable.GetString2(4406112) + this.objId + StringTable.StringTable.GetString2(4406280);
            }

            /// <summary>
            /// 关闭OFFICE
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                return "";
            }

            /// <summary>
            /// 功能块脚本
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                // Append adds no newline, so any separator between these six statements has to
                // come from the table entries themselves.
                builder.Append(parent.ID + StringTable.StringTable.GetString2(4406458));
                builder.Append(parent.ID + StringTable.StringTable.GetString2(4407244));
                builder.Append(parent.ID + StringTable.StringTable.GetString2(4407598));
                builder.Append(parent.ID + StringTable.StringTable.GetString2(4408032));
                builder.Append(parent.ID + StringTable.StringTable.GetString2(4408532));
                builder.Append(parent.ID + StringTable.StringTable.GetString2(4308542));
                return builder.ToString();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public PDF84()
            {
                // Setting objId here keeps it empty rather than null until InitScript assigns it.
                this.objId = "";
            }
        }
    }
}
