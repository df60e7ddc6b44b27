namespace RalreMex.AnBiaoOptimization.Properties
{
    /// <summary>
    /// The library's strongly typed resources (missing from the first commit): the area list that
    /// Bizlogic.Common reads and the images its windows show (blank placeholders).
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("RalreMex.AnBiaoOptimization.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>The areas of the check, as XML of Alvorio.QB.QingBiaoModel.Area.</summary>
        internal static string Area
        {
            get { return ResourceManager.GetString("Area", Culture); }
        }

        internal static global::System.Drawing.Bitmap buttoncheck
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("buttoncheck", Culture); }
        }

        internal static global::System.Drawing.Bitmap buttoncheck_hover
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("buttoncheck_hover", Culture); }
        }

        internal static global::System.Drawing.Bitmap confimDialogClose
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("confimDialogClose", Culture); }
        }

        internal static global::System.Drawing.Bitmap error
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("error", Culture); }
        }

        internal static global::System.Drawing.Bitmap finish
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("finish", Culture); }
        }

        internal static global::System.Drawing.Bitmap kfxq
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("kfxq", Culture); }
        }

        internal static global::System.Drawing.Bitmap loading
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("loading", Culture); }
        }

        internal static global::System.Drawing.Bitmap normal
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("normal", Culture); }
        }

        internal static global::System.Drawing.Bitmap requirement
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("requirement", Culture); }
        }

        internal static global::System.Drawing.Bitmap search
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("search", Culture); }
        }

        internal static global::System.Drawing.Bitmap view_Hover
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("view_Hover", Culture); }
        }

        internal static global::System.Drawing.Bitmap warning
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("warning", Culture); }
        }
    }
}
