/*
 * Builds a token by passing TokenAuth.CreateToken a Mac made from a label and fixed UTF-8 key
 * bytes, plus 60 * 5.
 */
using System.Text;
using System.Security.Cryptography;
using MessageObject.Util;
using UpdateCertUnits.Util;

namespace Tokens
{
	class TokenGenerator
	{
		public static string GenerateToken()
		{
			var encoding = System.Text.Encoding.UTF8;
			var mac = new Mac("实名认证", encoding.GetBytes("<MAC_SECRET_KEY>"));
			var token = TokenAuth.CreateToken(mac, 60 * 5);
			return token;
		}
	}
}
