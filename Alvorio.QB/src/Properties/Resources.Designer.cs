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
            /// <summary>检查项不通过的图标（空白占位图）。</summary>
        internal static global::System.Drawing.Bitmap error
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("error", Culture); }
        }

        /// <summary>检测完毕、全项正常的图标（空白占位图）。</summary>
        internal static global::System.Drawing.Bitmap finish
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("finish", Culture); }
        }

        /// <summary>检查项正常的图标（空白占位图）。</summary>
        internal static global::System.Drawing.Bitmap normal
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("normal", Culture); }
        }

        /// <summary>检测完毕、发现问题的图标（空白占位图）。</summary>
        internal static global::System.Drawing.Bitmap warning
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("warning", Culture); }
        }
            /// <summary>The area list of 重庆 (a List&lt;Area&gt; as XML), as GetResourceXml hands it out.</summary>
        internal static string Area_DQChongQi
        {
            get { return ResourceManager.GetString("Area_DQChongQi", Culture); }
        }

        /// <summary>The area list of 广西 (a List&lt;Area&gt; as XML), as GetResourceXml hands it out.</summary>
        internal static string Area_DQGuangXi
        {
            get { return ResourceManager.GetString("Area_DQGuangXi", Culture); }
        }

        /// <summary>The area list of 辽宁 (a List&lt;Area&gt; as XML), as GetResourceXml hands it out.</summary>
        internal static string Area_DQLiaoNing
        {
            get { return ResourceManager.GetString("Area_DQLiaoNing", Culture); }
        }

        /// <summary>The area list of 山东 (a List&lt;Area&gt; as XML), as GetResourceXml hands it out.</summary>
        internal static string Area_DQShangDong
        {
            get { return ResourceManager.GetString("Area_DQShangDong", Culture); }
        }

        /// <summary>The area list of the Jiangsu tool (a List&lt;Area&gt; as XML), as GetResourceXml hands it out for "QingBiaoAreas.xml".</summary>
        internal static string QingBiaoAreas
        {
            get { return ResourceManager.GetString("QingBiaoAreas", Culture); }
        }

        /// <summary>The new engine's work database template (SQLite), written to the temporary folder before a run.</summary>
        internal static byte[] DatabaseBytes
        {
            get { return (byte[])ResourceManager.GetObject("DatabaseBytes", Culture); }
        }
    }
}
