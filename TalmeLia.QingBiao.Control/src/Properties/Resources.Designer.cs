namespace TalmeLia.QingBiao.Control.Properties
{
    /// <summary>
    /// The library's strongly typed resources (missing from the first commit): the images its windows,
    /// result views and tree templates show, as blank placeholders.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("TalmeLia.QingBiao.Control.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static global::System.Drawing.Bitmap BSJCBtn
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("BSJCBtn", Culture); }
        }

        internal static global::System.Drawing.Bitmap BSJCHonerBtn
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("BSJCHonerBtn", Culture); }
        }

        internal static global::System.Drawing.Bitmap BSJCRight
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("BSJCRight", Culture); }
        }

        internal static global::System.Drawing.Bitmap ImportKZJBtn
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("ImportKZJBtn", Culture); }
        }

        internal static global::System.Drawing.Bitmap KZJBJBtn
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("KZJBJBtn", Culture); }
        }

        internal static global::System.Drawing.Bitmap KZJBJHonerBtn
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("KZJBJHonerBtn", Culture); }
        }

        internal static global::System.Drawing.Bitmap KZJZJ
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("KZJZJ", Culture); }
        }

        internal static global::System.Drawing.Bitmap KZJZJBackground
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("KZJZJBackground", Culture); }
        }

        internal static global::System.Drawing.Bitmap NoDate
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("NoDate", Culture); }
        }

        internal static global::System.Drawing.Bitmap NormalBtn
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("NormalBtn", Culture); }
        }

        internal static global::System.Drawing.Bitmap QB
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("QB", Culture); }
        }

        internal static global::System.Drawing.Bitmap TBBJZJ
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("TBBJZJ", Culture); }
        }

        internal static global::System.Drawing.Bitmap TBZJBackground
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("TBZJBackground", Culture); }
        }

        internal static global::System.Drawing.Bitmap TransverseLine
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("TransverseLine", Culture); }
        }

        internal static global::System.Drawing.Bitmap TreeErrBtn
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("TreeErrBtn", Culture); }
        }

        internal static global::System.Drawing.Bitmap TreeRightBtn
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("TreeRightBtn", Culture); }
        }

        internal static global::System.Drawing.Bitmap VerticalLine
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("VerticalLine", Culture); }
        }

        internal static global::System.Drawing.Bitmap ViewDetailIcon
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("ViewDetailIcon", Culture); }
        }

        internal static global::System.Drawing.Bitmap XFL
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("XFL", Culture); }
        }

        internal static global::System.Drawing.Bitmap XFLBackground
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("XFLBackground", Culture); }
        }

        internal static global::System.Drawing.Bitmap checkdeatil
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("checkdeatil", Culture); }
        }

        internal static global::System.Drawing.Bitmap confimDialogClose
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("confimDialogClose", Culture); }
        }

        internal static global::System.Drawing.Bitmap copy
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("copy", Culture); }
        }

        internal static global::System.Drawing.Bitmap imgImport
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("imgImport", Culture); }
        }

        internal static global::System.Drawing.Bitmap noNetWork
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("noNetWork", Culture); }
        }

        internal static global::System.Drawing.Bitmap qbbtn
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("qbbtn", Culture); }
        }

        internal static global::System.Drawing.Bitmap qbcheckbg
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("qbcheckbg", Culture); }
        }

        internal static global::System.Drawing.Bitmap success
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("success", Culture); }
        }

        internal static global::System.Drawing.Bitmap treeclosebtn
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("treeclosebtn", Culture); }
        }

        internal static global::System.Drawing.Bitmap treeopenbtn
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("treeopenbtn", Culture); }
        }

        internal static global::System.Drawing.Bitmap warn
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("warn", Culture); }
        }
    }
}
