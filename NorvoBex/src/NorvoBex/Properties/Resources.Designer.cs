using NorvoBex;
using System.Diagnostics;

namespace NorvoBex.Properties
{
    /// <summary>
    ///   A strongly typed resource class for searching localized strings and so on.
    /// </summary>
    // Through such as ResGen the class to create a strongly typed resource class with the tool of such a StronglyTypedResourceBuilder.
    // To add or remove members, edit .resx Document, then re-run  ResGen  To make the member or compile your project VS
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by the class. 
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NorvoBex.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   To overwrite the CurrentThread of current thread CurrentUICulture attribute,   
        ///   All use that resource lookup this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static global::System.Drawing.Bitmap ImageResource1()
        {
            return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("clq", resourceCulture)));
        }

        internal static global::System.Drawing.Bitmap ImageResource2()
        {
            return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Flag", resourceCulture)));
        }

        internal static global::System.Drawing.Bitmap ImageResource3()
        {
            return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("sysjbq", resourceCulture)));
        }

        internal static global::System.Drawing.Bitmap refresh
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("refresh", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap loading10s
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("loading10s", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap close
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("close", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap qrcode_timeout
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("qrcode_timeout", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap QRCodesx
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("QRCodesx", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap Refreshing
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Refreshing", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap Vector
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("Vector", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap btnRefresh
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("btnRefresh", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap close2
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("close2", resourceCulture))); }
        }

        internal static global::System.Drawing.Bitmap bztBackImg
        {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("bztBackImg", resourceCulture))); }
        }
    }
}
