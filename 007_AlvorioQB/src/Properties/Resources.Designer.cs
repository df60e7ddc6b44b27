namespace Alvorio.QB.Properties
{
    /// <summary>
    /// The maker's strongly typed resources of Alvorio.QB (missing from the first commit), with the entries
    /// that the compiled code reads.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("Alvorio.QB.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>The area settings: comparison items, new-database areas, unpacking, XSD checks, licences.</summary>
        internal static string DQCheckItem
        {
            get { return ResourceManager.GetString("DQCheckItem", Culture); }
        }

        /// <summary>The check statements of the old and the new 清标 database.</summary>
        internal static string DQCheckSearchItem
        {
            get { return ResourceManager.GetString("DQCheckSearchItem", Culture); }
        }
    }
}
