// Written for the build: more members of EpDocShowCtl's pieces that no part holds (see also
// EpDocShowCtl.Written.cs). The control's option properties that the viewers PDF23/24/25, PDF35,
// PDF91-PDF93 and PDF99 read (ViewState-backed like the control's others: off or empty when unset);
// the text fields that PDF4 and PDF5 inherit for their T_PDFSignInfo entry (the key names and the
// file pattern of its "(*.pdfpdf)" filter); the throwaway seal pictures PDF64's SignCheck stamps
// with; PDF28's buffer, the named page objects of PDF66 (PDFObj) and PDF67 (HWPostil1) whose
// client IDs the open and close scripts use; the viewers' vendor register key (FzKey22), which the
// parts do not hold and which is not made: empty; Common.EpDocShowCtlNoImg, the "no picture"
// image (a blank PNG); and IPdfProxy.ReplaceUnusedAPMethod, which PDF28 passes each script
// through (the parts do not say which control methods are unused, so it replaces none).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {
        /// <summary>PDF54 的注册码（控件厂商的注册码不在各部分中，为空）</summary>
        private static readonly string FzKey22 = "";

        /// <summary>PDF54 的关键字签章位置（只写在脚本注释里）</summary>
        private static readonly string FzKeyPosition = "";

        private bool ViewStateFlag(string name)
        {
            object o = ViewState[name];
            return o != null && (bool)o;
        }

        private string ViewStateText(string name)
        {
            String s = (String)ViewState[name];
            return ((s == null) ? string.Empty : s);
        }

        /// <summary>是否检查宏（PDF92、PDF93）</summary>
        public bool CanCheckMcr
        {
            get { return ViewStateFlag("CanCheckMcr"); }
            set { ViewState["CanCheckMcr"] = value; }
        }

        /// <summary>是否显示遮罩</summary>
        public bool UseMask
        {
            get { return ViewStateFlag("UseMask"); }
            set { ViewState["UseMask"] = value; }
        }

        /// <summary>是否显示工具栏</summary>
        public bool UseToolBar
        {
            get { return ViewStateFlag("UseToolBar"); }
            set { ViewState["UseToolBar"] = value; }
        }

        /// <summary>是否显示缩放</summary>
        public bool UseZoom
        {
            get { return ViewStateFlag("UseZoom"); }
            set { ViewState["UseZoom"] = value; }
        }

        /// <summary>是否显示旋转</summary>
        public bool UseRotation
        {
            get { return ViewStateFlag("UseRotation"); }
            set { ViewState["UseRotation"] = value; }
        }

        /// <summary>控件授权码（PDF99 写给页面上的控件对象）</summary>
        public string LicenseKey
        {
            get { return ViewStateText("LicenseKey"); }
            set { ViewState["LicenseKey"] = value; }
        }

        /// <summary>控件授权码X（PDF99）</summary>
        public string LicenseKeyX
        {
            get { return ViewStateText("LicenseKeyX"); }
            set { ViewState["LicenseKeyX"] = value; }
        }

        /// <summary>控件的标识（PDF99 的脚本以它指页面上的签章对象）：made once per control and
        /// kept in ViewState. Of type Guid, so that the pieces' Guid.NewGuid() still names the type.</summary>
        public Guid Guid
        {
            get
            {
                if (ViewState["Guid"] == null)
                {
                    ViewState["Guid"] = Guid.NewGuid();
                }
                return (Guid)ViewState["Guid"];
            }
            set { ViewState["Guid"] = value; }
        }

        /// <summary>文件地址（PDF23 导入的文件，接在服务地址后）</summary>
        public string FileUrl
        {
            get { return ViewStateText("FileUrl"); }
            set { ViewState["FileUrl"] = value; }
        }

        /// <summary>签字图片地址（PDF24、PDF25）</summary>
        public string FormUrl
        {
            get { return ViewStateText("FormUrl"); }
            set { ViewState["FormUrl"] = value; }
        }

        /// <summary>提示信息（PDF35 提示给用户）</summary>
        public string MessageFormat
        {
            get { return ViewStateText("MessageFormat"); }
            set { ViewState["MessageFormat"] = value; }
        }

        public partial class AbstractDoc
        {
            /// <summary>T_PDFSignInfo 中文件扩展名一项的键</summary>
            protected string PDFDocPickName = "PDFDocPickName";

            /// <summary>T_PDFSignInfo 中文件类型说明一项的键</summary>
            protected string PDFDLName = "PDFDLName";

            /// <summary>文件类型说明里的文件扩展名</summary>
            protected string pdfch = ".pdfpdf";

            /// <summary>一次性的签章图片（Base64 的 PNG，随机颜色），SignCheck 试盖章用。</summary>
            protected string ZTBIMGCreateRandom1()
            {
                return RandomSealPicture(120, 120);
            }

            /// <summary>第二张一次性的签章图片，第一次盖章失败时重试用。</summary>
            protected string ZTBIMGCreateRandom2()
            {
                return RandomSealPicture(160, 160);
            }

            private static string RandomSealPicture(int width, int height)
            {
                Random random = new Random();
                using (Bitmap bmp = new Bitmap(width, height))
                using (Graphics g = Graphics.FromImage(bmp))
                using (MemoryStream ms = new MemoryStream())
                {
                    g.Clear(Color.White);
                    using (Pen pen = new Pen(Color.FromArgb(random.Next(128, 256), random.Next(0, 64), random.Next(0, 64)), 4))
                    {
                        g.DrawEllipse(pen, 4, 4, width - 8, height - 8);
                    }
                    bmp.Save(ms, ImageFormat.Png);
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        public partial class PDF28
        {
            byte[] text;
        }

        public partial class PDF66
        {
            /// <summary>页面上的控件对象 PDFObj</summary>
            readonly Control PDFObj = new Control { ID = "PDFObj" };
        }

        public partial class PDF67
        {
            /// <summary>页面上的控件对象 HWPostil1（CreateObjScript 以此名创建）</summary>
            readonly Control HWPostil1 = new Control { ID = "HWPostil1" };
        }
    }

    /// <summary>控件公用的常量</summary>
    public static class Common
    {
        /// <summary>没有签章图片时给出的图片：1x1 的空白 PNG（Base64）。</summary>
        public const string EpDocShowCtlNoImg = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC";
    }

    /// <summary>PDF28 的脚本处理</summary>
    public static class IPdfProxy
    {
        /// <summary>Passes the script on; the parts do not name the control methods to replace.</summary>
        public static string ReplaceUnusedAPMethod(string script)
        {
            return script;
        }
    }
}
