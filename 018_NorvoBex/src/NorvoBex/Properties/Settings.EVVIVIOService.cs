// Written for the build: the address setting of the web reference EVVIVIOService, which its proxy
// (ServiceSoapImplService) reads but Settings.Designer.cs does not hold. The parts do not give the
// service's address, so the setting has no default: it comes from the application's settings
// (applicationSettings/NorvoBex.Properties.Settings) or from the proxy's Url.
using System.Configuration;
using System.Diagnostics;

namespace NorvoBex.Properties
{
	internal sealed partial class Settings
	{
		[SpecialSetting(SpecialSetting.WebServiceUrl)]
		[ApplicationScopedSetting]
		[DebuggerNonUserCode]
		public string NorvoBex_EVVIVIOService_ServiceSoapImplService
		{
			get
			{
				return (string)this["NorvoBex_EVVIVIOService_ServiceSoapImplService"];
			}
		}
	}
}
