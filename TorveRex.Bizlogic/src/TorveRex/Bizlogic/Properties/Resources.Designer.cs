namespace TorveRex.Bizlogic.Properties
{
    /// <summary>
    /// The resources of TorveRex.Bizlogic (written for the build: 026's splash reads EmptyDoc,
    /// TBContext.GenControlHtml reads ControlPage and PDF9; the first commit holds no copy).
    /// </summary>
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal Resources()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("TorveRex.Bizlogic.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        public static string ControlPage
        {
            get { return ResourceManager.GetString("ControlPage", Culture); }
        }

        public static string PDF9
        {
            get { return ResourceManager.GetString("PDF9", Culture); }
        }

        public static byte[] EmptyDoc
        {
            get { return (byte[])ResourceManager.GetObject("EmptyDoc", Culture); }
        }
    }
}
