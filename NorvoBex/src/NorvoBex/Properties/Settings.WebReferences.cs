// Written for the build: the address settings of the web references EVVIVIOService and
// TelvilorService, which their proxies (ServiceSoapImplService, TelvilorSVSServiceImplService) read
// but Settings.Designer.cs does not hold. The parts do not give the services' addresses, so the
// settings have no default: they come from the application's settings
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

		[SpecialSetting(SpecialSetting.WebServiceUrl)]
		[ApplicationScopedSetting]
		[DebuggerNonUserCode]
		public string NorvoBex_TelvilorService_TelvilorSVSServiceImplService
		{
			get
			{
				return (string)this["NorvoBex_TelvilorService_TelvilorSVSServiceImplService"];
			}
		}
	}
}
