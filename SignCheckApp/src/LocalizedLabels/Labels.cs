using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Security;

namespace LocalizedLabels
{
	[DebuggerNonUserCode]
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	internal class Labels
	{
		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Labels()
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
					ResourceManager manager = new ResourceManager("XQdHUusAsVJhnJjBeJ.fvHIhyT0tTvkleJtt9", typeof(Labels).Assembly);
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
		internal static string FirstLabel()
		{
			return ResourceManagerInstance.GetString(StringLookup.StringDecoder.Decode(3308), resourceCulture);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string SecondLabel()
		{
			return ResourceManagerInstance.GetString(StringLookup.StringDecoder.Decode(3336), resourceCulture);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string ThirdLabel()
		{
			return ResourceManagerInstance.GetString(StringLookup.StringDecoder.Decode(3360), resourceCulture);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string FourthLabel()
		{
			return ResourceManagerInstance.GetString(StringLookup.StringDecoder.Decode(3392), resourceCulture);
		}
	}
}
