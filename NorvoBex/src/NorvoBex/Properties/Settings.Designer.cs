using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace NorvoBex.Properties
{
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.6.0.0")]
	internal sealed partial class Settings : ApplicationSettingsBase
	{
		private static Settings defaultInstance = (Settings)Synchronized(new Settings());

		public static Settings Default
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				Settings instance = defaultInstance;
				return instance;
			}
		}

		[SpecialSetting(SpecialSetting.WebServiceUrl)]
		[ApplicationScopedSetting]
		[DefaultSettingValue("http://203.0.113.10:8081/authenticationService/services/BusinesslicEnvelope")]
		[DebuggerNonUserCode]
		public string NorvoBex_PHIDService_BusinesslicEnvelopeService
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)this[StringTable.StringTable.GetString2(2020676)];
			}
		}

		[ApplicationScopedSetting]
		[DefaultSettingValue("http://192.168.0.188:8090/AGW/services/AGWService?wsdl/")]
		[DebuggerNonUserCode]
		public string NorvoBex_AGWServiceFS_AGWService
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)this[StringTable.StringTable.GetString2(2020786)];
			}
		}

		[SpecialSetting(SpecialSetting.WebServiceUrl)]
		[ApplicationScopedSetting]
		[DefaultSettingValue("http://203.0.113.11:8083/authSystem/services/BusinesslicEnvelope")]
		[DebuggerNonUserCode]
		public string NorvoBex_DZYYSJService_BusinesslicEnvelopeService
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)this[StringTable.StringTable.GetString2(2020866)];
			}
		}

		[SpecialSetting(SpecialSetting.WebServiceUrl)]
		[ApplicationScopedSetting]
		[DefaultSettingValue("http://10.10.5.185:8771/SNCA_CertificateAuthorityPlatform/services/CertificateAuthorityServices.CertificateAuthorityServicesHttpSoap11Endpoint/")]
		[DebuggerNonUserCode]
		public string NorvoBex_SNNCAService_CertificateAuthorityServices
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)this[StringTable.StringTable.GetString2(2020980)];
			}
		}

		[SpecialSetting(SpecialSetting.WebServiceUrl)]
		[ApplicationScopedSetting]
		[DefaultSettingValue("http://192.168.108.40:8080/TZGMSign/services/TZGMBatchSign")]
		[DebuggerNonUserCode]
		public string NorvoBex_TZWY_WebReference_TZGMBatchSign
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)this[StringTable.StringTable.GetString2(2021096)];
			}
		}

		[SpecialSetting(SpecialSetting.WebServiceUrl)]
		[DefaultSettingValue("http://203.0.113.12:8080/CAwebservice/HuncaSVSService")]
		[DebuggerNonUserCode]
		[ApplicationScopedSetting]
		public string NorvoBex_HuncaService_HuncaSVSServiceImplService
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)this[StringTable.StringTable.GetString2(2021192)];
			}
		}

		[SpecialSetting(SpecialSetting.WebServiceUrl)]
		[DefaultSettingValue("http://203.0.113.13:28080/AGW/services/AGWService.AGWServiceHttpSoap11Endpoint/")]
		[DebuggerNonUserCode]
		[ApplicationScopedSetting]
		public string NorvoBex_AGWServiceMELRILIX_AGWService
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)this[StringTable.StringTable.GetString2(2021304)];
			}
		}

		[SpecialSetting(SpecialSetting.WebServiceUrl)]
		[ApplicationScopedSetting]
		[DefaultSettingValue("http://203.0.113.14:7085/SZCAJavaCAS/services/szcaCAValidate")]
		[DebuggerNonUserCode]
		public string NorvoBex_szcaService_SZCASafeServiceService
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)this[StringTable.StringTable.GetString2(2021388)];
			}
		}

		[SpecialSetting(SpecialSetting.WebServiceUrl)]
		[DefaultSettingValue("http://203.0.113.15/yqztbservice/DianZiYYZZ.asmx")]
		[ApplicationScopedSetting]
		[DebuggerNonUserCode]
		public string NorvoBex_SZDZYYZZService_DianZiYYZZ
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)this[StringTable.StringTable.GetString2(2021490)];
			}
		}

		[ApplicationScopedSetting]
		[SpecialSetting(SpecialSetting.WebServiceUrl)]
		[DefaultSettingValue("http://203.0.113.16:18080/check-cert-valid-service")]
		[DebuggerNonUserCode]
		public string NorvoBex_RJSCheckService_ICheckCertValidServiceService
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)this[StringTable.StringTable.GetString2(2021576)];
			}
		}

		[SpecialSetting(SpecialSetting.WebServiceUrl)]
		[ApplicationScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("http://203.0.113.17:18080/user-ca-info-service")]
		public string NorvoBex_RJSUserService_IUserCaInfoServiceService
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)this[StringTable.StringTable.GetString2(2021700)];
			}
		}

		[SpecialSetting(SpecialSetting.WebServiceUrl)]
		[ApplicationScopedSetting]
		[DefaultSettingValue("http://gateway-a.example:803/WebService.asmx")]
		[DebuggerNonUserCode]
		public string NorvoBex_SELLELIXService_WebService
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)this[StringTable.StringTable.GetString2(2021814)];
			}
		}

		[SpecialSetting(SpecialSetting.WebServiceUrl)]
		[ApplicationScopedSetting]
		[DefaultSettingValue("http://gateway-b.example:8080/AGW/services/GMService.GMServiceHttpSoap11Endpoint/")]
		[DebuggerNonUserCode]
		public string NorvoBex_GDCAGMService_GMService
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)this[StringTable.StringTable.GetString2(2021894)];
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Settings()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static Settings()
		{
			Settings.defaultInstance = (Settings)ApplicationSettingsBase.Synchronized(new Settings());
		}
	}
}
