/*
 * Builds a signed token from a Mac whose access key and UTF-8 secret bytes come from two resource
 * strings; UpdateCert calls this once to set its static token field.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UpdateCertUnits.Util;

namespace TokenGeneration
{
	internal class TokenFactory
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string BuildToken()
		{
			Mac mac = new Mac(Localization.StringResources.GetString(432), Encoding.UTF8.GetBytes(Localization.StringResources.GetString(484)));
			// The token stays valid for 300 seconds after creation.
			return TokenAuth.CreateToken(mac, 300L);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TokenFactory()
		{
		}
	}
}
