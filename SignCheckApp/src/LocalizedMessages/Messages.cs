using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security;

namespace LocalizedMessages
{
    [DebuggerNonUserCode]
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    internal class Messages
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Messages()
        {
            Initialization.AppInitializer.Initialize();
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManagerInstance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager manager = new ResourceManager("RakwvuMkPItnZqXhAn.hG8QeTQokCAd5t1LVb", typeof(Messages).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return resourceCulture;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                resourceCulture = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string PrimaryText()
        {
            return ResourceManagerInstance.GetString(StringLookup.StringDecoder.Decode(3308), resourceCulture);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string SecondaryText()
        {
            return ResourceManagerInstance.GetString(StringLookup.StringDecoder.Decode(3336), resourceCulture);
        }
    }
}
