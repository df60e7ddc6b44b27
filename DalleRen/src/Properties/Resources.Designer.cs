// Written for the build (the first commit has no DalleRen resources): the entries that
// Program.GenControlHtml and ZDYZiLiaoInfo read.
namespace DalleRen.Properties
{
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal Resources()
        {
        }

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("DalleRen.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>The file viewers' page (EpHtml\ControlPage.html).</summary>
        internal static string ControlPage
        {
            get { return ResourceManager.GetString("ControlPage", Culture); }
        }

        /// <summary>The PDF control's event script that replaces the page's PDFCtr_obj scripts.</summary>
        internal static string PDF9
        {
            get { return ResourceManager.GetString("PDF9", Culture); }
        }

        internal static global::System.Drawing.Bitmap warn
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("warn", Culture); }
        }
    }
}
