// Written for the build: members of EpDocShowCtl's pieces that no part holds. Five text
// properties the viewers read from the control (ViewState-backed like the control's others, empty
// when unset); fields of PDF48 and PDF50 (their other pieces are missing);
// BIZ_TYPE (the business types PDF38 sends); PageHelper.VIRTUAL_FILE_PATH (the virtual folder of
// the viewer's cab/dll files under the application path; the parts do not say which folder, so the
// application root stands for it); and ResourceInit, which the control's static constructor runs
// with the site's root folder.
using System;
using System.IO;
using System.Reflection;
using System.Web.UI.WebControls;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {
        /// <summary>
        /// 本地文件路径（PDF48 打开的文件）
        /// </summary>
        public string FilePath
        {
            get
            {
                String s = (String)ViewState["FilePath"];
                return ((s == null) ? string.Empty : s);
            }
            set
            {
                ViewState["FilePath"] = value;
            }
        }

        /// <summary>
        /// 文件下载地址（PDF45 的下载前缀）
        /// </summary>
        public string DownMethodUrl
        {
            get
            {
                String s = (String)ViewState["DownMethodUrl"];
                return ((s == null) ? string.Empty : s);
            }
            set
            {
                ViewState["DownMethodUrl"] = value;
            }
        }

        /// <summary>
        /// 文件保存地址（PDF45 的保存前缀）
        /// </summary>
        public string SaveMethodUrl
        {
            get
            {
                String s = (String)ViewState["SaveMethodUrl"];
                return ((s == null) ? string.Empty : s);
            }
            set
            {
                ViewState["SaveMethodUrl"] = value;
            }
        }

        /// <summary>
        /// 文件保存参数（PDF45）
        /// </summary>
        public string SaveMethodUrl_arg
        {
            get
            {
                String s = (String)ViewState["SaveMethodUrl_arg"];
                return ((s == null) ? string.Empty : s);
            }
            set
            {
                ViewState["SaveMethodUrl_arg"] = value;
            }
        }

        /// <summary>
        /// 连接配置地址（PDF45 提交的地址）
        /// </summary>
        public string ConnectionConfigUrl
        {
            get
            {
                String s = (String)ViewState["ConnectionConfigUrl"];
                return ((s == null) ? string.Empty : s);
            }
            set
            {
                ViewState["ConnectionConfigUrl"] = value;
            }
        }

        public partial class PDF48
        {
            /// <summary>宿主控件。No piece sets it, so OpenScript, which reads parent.FilePath, fails.</summary>
            EpDocShowCtl parent;
        }

        public partial class PDF50
        {
            string qW6LCbAnrcT;
        }
    }

    /// <summary>
    /// Business type of a BZT (标证通) sign request (bzt_params.biz_type): PIC for a picture seal,
    /// PIC_PDF for batch signing of PDFs.
    /// </summary>
    public enum BIZ_TYPE
    {
        PIC,
        PIC_PDF
    }

    public static class PageHelper
    {
        public const string VIRTUAL_FILE_PATH = "/";
    }

    /// <summary>
    /// 初始化资源：writes the files this assembly carries for the web controls (embedded resources
    /// named "Alvorio.ZTB.WebControls.&lt;file&gt;") into the site's root folder, leaving files that
    /// are already there.
    /// </summary>
    public class ResourceInit
    {
        const string Prefix = "Alvorio.ZTB.WebControls.";

        public void InitResource(string rootPath)
        {
            Assembly asm = typeof(ResourceInit).Assembly;
            foreach (string name in asm.GetManifestResourceNames())
            {
                if (!name.StartsWith(Prefix))
                {
                    continue;
                }
                string target = Path.Combine(rootPath, name.Substring(Prefix.Length));
                if (File.Exists(target))
                {
                    continue;
                }
                using (Stream src = asm.GetManifestResourceStream(name))
                using (FileStream dst = File.Create(target))
                {
                    src.CopyTo(dst);
                }
            }
        }
    }
}
