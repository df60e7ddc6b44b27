namespace RalreMex.Update.Properties
{
    /// <summary>
    /// The updater window's strongly typed resources (missing from the first commit): the images that
    /// MainForm reads, as blank placeholders.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("RalreMex.Update.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static global::System.Drawing.Bitmap aboutBg
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("aboutBg", Culture); }
        }

        internal static global::System.Drawing.Bitmap circle
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("circle", Culture); }
        }

        internal static global::System.Drawing.Bitmap up_downing
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("up_downing", Culture); }
        }

        internal static global::System.Drawing.Bitmap up_finished
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("up_finished", Culture); }
        }

        internal static global::System.Drawing.Bitmap up_new
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("up_new", Culture); }
        }
    }
}
