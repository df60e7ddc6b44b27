// Written for the build: members of EpDocShowCtl's pieces that no part holds. PDF209's objId
// field (its other piece is missing), BIZ_TYPE (the business types PDF38 sends), PageHelper.VIRTUAL_FILE_PATH (the virtual folder of the
// viewer's cab/dll files under the application path; the parts do not say which folder, so the
// application root stands for it) and ResourceInit, which the control's static constructor runs
// with the site's root folder.
using System.IO;
using System.Reflection;
using System.Web.UI.WebControls;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {
        public partial class PDF209
        {
            /// <summary>页面上控件对象的名字（InitScript 设置）</summary>
            string objId;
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
