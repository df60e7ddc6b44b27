// The strongly typed resource class of DetectionTool2, missing from the parts: written with the
// entries that the forms read (Resources.resx beside it). Some getters stand as methods, as the
// forms call them.
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace DetectionTool2.Properties
{
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("DetectionTool2.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        private static Bitmap GetImage(string name)
        {
            return (Bitmap)ResourceManager.GetObject(name, Culture);
        }

        internal static Bitmap bg_changeieCLICK => GetImage("bg_changeieCLICK");

        internal static Bitmap bg_changeie => GetImage("bg_changeie");

        internal static Bitmap bg_Personal_Maintenance_Function => GetImage("bg_Personal_Maintenance_Function");

        internal static Bitmap bg_Personal_Maintenance_Function_over => GetImage("bg_Personal_Maintenance_Function_over");

        internal static Bitmap bg_Cert_residence => GetImage("bg_Cert_residence");

        internal static Bitmap bg_Cert_residence_over => GetImage("bg_Cert_residence_over");

        internal static Bitmap bg_Advertise => GetImage("bg_Advertise");

        internal static Bitmap bg_Advertise_over => GetImage("bg_Advertise_over");

        internal static Bitmap langue => GetImage("langue");

        internal static Bitmap langue_over => GetImage("langue_over");

        internal static Bitmap loseImg => GetImage("loseImg");

        internal static Bitmap loadingImg => GetImage("loadingImg");

        internal static Bitmap NoCA => GetImage("NoCA");

        internal static Bitmap 跳过橙色 => GetImage("跳过橙色");

        internal static Bitmap 有CA橙色 => GetImage("有CA橙色");

        internal static Bitmap 闭眼 => GetImage("闭眼");

        internal static Bitmap 没闭眼 => GetImage("没闭眼");

        internal static Bitmap 跳过是橙色 => GetImage("跳过是橙色");

        internal static Bitmap 关闭 => GetImage("关闭");

        internal static Bitmap 小白点 => GetImage("小白点");

        internal static Bitmap 大白点 => GetImage("大白点");

        internal static Bitmap flu7eUaxSE() => GetImage("flu7eUaxSE");

        internal static Bitmap Mh07pMdejA() => GetImage("Mh07pMdejA");

        internal static Bitmap Ti7gZsJ20R() => GetImage("Ti7gZsJ20R");

        internal static Bitmap qF0gvyhaj5() => GetImage("qF0gvyhaj5");

        internal static Bitmap YrD7Xty2EI() => GetImage("YrD7Xty2EI");

        internal static Bitmap a6ol8EmoPQ() => GetImage("a6ol8EmoPQ");

        internal static Bitmap AreaButtonImage() => GetImage("AreaButtonImage");

        internal static string Tips => ResourceManager.GetString("Tips", Culture);

        internal static string QH_Restart2Eng => ResourceManager.GetString("QH_Restart2Eng", Culture);

        internal static string QH_RestartEng2 => ResourceManager.GetString("QH_RestartEng2", Culture);

        internal static string DIANZIQIAN => ResourceManager.GetString("DIANZIQIAN", Culture);

        internal static string NeedHelp => ResourceManager.GetString("NeedHelp", Culture);

        internal static string UpdateIE => ResourceManager.GetString("UpdateIE", Culture);

        internal static string downloadTips => ResourceManager.GetString("downloadTips", Culture);

        internal static string ieVersioninfo1 => ResourceManager.GetString("ieVersioninfo1", Culture);

        internal static string OpenWorldWide2 => ResourceManager.GetString("OpenWorldWide2", Culture);

    }
}
