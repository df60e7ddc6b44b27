/*
 * Reports a fixed CA type code and takes the issuer name from the app settings, falling back to a
 * built-in name.
 */
using System.Configuration;
using System.Runtime.CompilerServices;
using Signing.Certificates;
namespace ConfiguredIssuerCa
{
	using CaCertificateProvider = Signing.Certificates.CaCertificateProvider;
	internal class ConfiguredIssuerCaProvider : CaCertificateProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 432;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetIssuer()
		{
			string issuer = ConfigurationManager.AppSettings[Localization.StringTable.YmrNjh9vkR9(1449382)];
			// A missing key returns null; null and empty values both take the built-in default.
			if (string.IsNullOrEmpty(issuer))
			{
				issuer = Localization.StringTable.YmrNjh9vkR9(4516724);
			}
			return issuer;
		}
	}
}
