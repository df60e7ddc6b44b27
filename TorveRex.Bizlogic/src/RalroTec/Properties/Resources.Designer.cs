namespace RalroTec.Properties
{
    /// <summary>
    /// The library's string resources (written for the build: the first commit calls
    /// RalroTec.Properties.Resources.Area and .MsgCode but holds no copy). Area is the region list
    /// (ArrayOfArea/Area) that BasicDB.GetdvAreaSouse reads; MsgCode the JSON list of
    /// MsgCodeInfo that TBContext.MsgCodeList reads.
    /// </summary>
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new System.Resources.ResourceManager("RalroTec.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static System.Globalization.CultureInfo Culture { get; set; }

        internal static string Area
        {
            get { return ResourceManager.GetString("Area", Culture); }
        }

        internal static string MsgCode
        {
            get { return ResourceManager.GetString("MsgCode", Culture); }
        }
    }
}
