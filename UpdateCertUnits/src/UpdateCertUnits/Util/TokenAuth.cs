/*
 * Issues and checks expiring tokens. CreateToken has a Mac sign the expiry time in Unix seconds.
 * Check splits a key@sign@data token, recomputes the signature with the given secret, then decodes
 * data back to the expiry and compares it with now.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UpdateCertUnits.Util
{
	public class TokenAuth
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string CreateToken(Mac mac, long expires = 300L)
		{
			DateTime now = DateTime.Now;
			// Ticks since the Unix epoch divided by ten million give whole seconds; at a current
			// time of T seconds with expires 300, the signed text is the decimal string of T+300.
			ulong expiryTime = (ulong)((now.ToUniversalTime().Ticks - 621355968000000000L) / 10000000L + expires);
			return mac.SignWithData(Encoding.UTF8.GetBytes(expiryTime.ToString()));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Check(string Token, string AppSecret)
		{
			// Token must not be null, since Split on null throws NullReferenceException.
			string[] parts = Token.Split(new char[]
			{
				'@'
			});
			bool result;
			if (parts.Length != 3)
			{
				result = false;
			}
			else
			{
				string accessKey = parts[0];
				bool keyMissing = string.IsNullOrEmpty(accessKey) || string.IsNullOrEmpty(AppSecret);
				if (keyMissing)
				{
					result = false;
				}
				else
				{
					string sign = parts[1];
					string encodedData = parts[2];
					Mac mac = new Mac(accessKey, Encoding.UTF8.GetBytes(AppSecret));
					string expectedSign = mac._sign(Encoding.UTF8.GetBytes(encodedData));
					bool signMismatch = sign != expectedSign;
					if (signMismatch)
					{
						result = false;
					}
					else
					{
						ulong expiryTime = 0UL;
						try
						{
							// Reverses the URL-safe substitution without adding padding back, so
							// data must still end in any '=' it needs; a payload that fails to
							// decode makes Check return false.
							string s = Encoding.UTF8.GetString(Convert.FromBase64String(encodedData.Replace('-', '+').Replace('_', '/')));
							expiryTime = Convert.ToUInt64(s);
						}
						catch
						{
							return false;
						}
						DateTime now = DateTime.Now;
						// The comparison is inclusive, so a token is still accepted during its
						// expiry second.
						result = ((long)((now.ToUniversalTime().Ticks - 621355968000000000L) / 10000000L) <= (long)expiryTime);
					}
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TokenAuth()
		{
		}
	}
}
