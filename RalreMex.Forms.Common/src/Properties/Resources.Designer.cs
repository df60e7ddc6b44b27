namespace RalreMex.Properties
{
    /// <summary>
    /// The bid-checking tool's strongly typed resources (missing from the first commit): the images its
    /// home window and lock window show, as blank placeholders.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("RalreMex.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static global::System.Drawing.Bitmap about
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("about", Culture); }
        }

        internal static global::System.Drawing.Bitmap about_hover
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("about_hover", Culture); }
        }

        internal static global::System.Drawing.Bitmap commonBtnBg
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("commonBtnBg", Culture); }
        }

        internal static global::System.Drawing.Bitmap commonClose
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("commonClose", Culture); }
        }

        internal static global::System.Drawing.Bitmap frmMax
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("frmMax", Culture); }
        }

        internal static global::System.Drawing.Bitmap frmRecover
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("frmRecover", Culture); }
        }

        internal static global::System.Drawing.Bitmap homeABYH
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("homeABYH", Culture); }
        }

        internal static global::System.Drawing.Bitmap homeABYH_hover
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("homeABYH_hover", Culture); }
        }

        internal static global::System.Drawing.Bitmap homeBSJC
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("homeBSJC", Culture); }
        }

        internal static global::System.Drawing.Bitmap homeBSJC_hover
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("homeBSJC_hover", Culture); }
        }

        internal static global::System.Drawing.Bitmap homeBSZZ
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("homeBSZZ", Culture); }
        }

        internal static global::System.Drawing.Bitmap homeBSZZ_hover
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("homeBSZZ_hover", Culture); }
        }

        internal static global::System.Drawing.Bitmap homeBanner
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("homeBanner", Culture); }
        }

        internal static global::System.Drawing.Bitmap homeCXK
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("homeCXK", Culture); }
        }

        internal static global::System.Drawing.Bitmap homeCXK_hover
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("homeCXK_hover", Culture); }
        }

        internal static global::System.Drawing.Bitmap homeCourse
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("homeCourse", Culture); }
        }

        internal static global::System.Drawing.Bitmap homeCourse_hover
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("homeCourse_hover", Culture); }
        }

        internal static global::System.Drawing.Bitmap homeSC
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("homeSC", Culture); }
        }

        internal static global::System.Drawing.Bitmap homeSC_hover
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("homeSC_hover", Culture); }
        }

        internal static global::System.Drawing.Bitmap homeSWB
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("homeSWB", Culture); }
        }

        internal static global::System.Drawing.Bitmap homeSWB_hover
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("homeSWB_hover", Culture); }
        }

        internal static global::System.Drawing.Bitmap homeYS
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("homeYS", Culture); }
        }

        internal static global::System.Drawing.Bitmap homeYS_hover
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("homeYS_hover", Culture); }
        }

        internal static global::System.Drawing.Bitmap homeZBInfo
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("homeZBInfo", Culture); }
        }

        internal static global::System.Drawing.Bitmap homeZBInfo_hover
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("homeZBInfo_hover", Culture); }
        }

        internal static global::System.Drawing.Bitmap homeZTB
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("homeZTB", Culture); }
        }

        internal static global::System.Drawing.Bitmap refresh
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("refresh", Culture); }
        }

        internal static global::System.Drawing.Bitmap refresh_hover
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("refresh_hover", Culture); }
        }

        internal static global::System.Drawing.Bitmap suo
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("suo", Culture); }
        }

        internal static global::System.Drawing.Bitmap suo_hover
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("suo_hover", Culture); }
        }
    }
}
