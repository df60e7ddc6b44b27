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
			ulong num = (ulong)((now.ToUniversalTime().Ticks - 621355968000000000L) / 10000000L + expires);
			return mac.SignWithData(Encoding.UTF8.GetBytes(num.ToString()));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Check(string Token, string AppSecret)
		{
			string[] array = Token.Split(new char[]
			{
				'@'
			});
			bool result;
			if (array.Length != 3)
			{
				result = false;
			}
			else
			{
				string text = array[0];
				bool flag = string.IsNullOrEmpty(text) || string.IsNullOrEmpty(AppSecret);
				if (flag)
				{
					result = false;
				}
				else
				{
					string text2 = array[1];
					string text3 = array[2];
					Mac mac = new Mac(text, Encoding.UTF8.GetBytes(AppSecret));
					string text4 = mac._sign(Encoding.UTF8.GetBytes(text3));
					bool flag2 = text2 != text4;
					if (flag2)
					{
						result = false;
					}
					else
					{
						ulong num = 0UL;
						try
						{
							string s = Encoding.UTF8.GetString(Convert.FromBase64String(text3.Replace('-', '+').Replace('_', '/')));
							num = Convert.ToUInt64(s);
						}
						catch
						{
							return false;
						}
						DateTime now = DateTime.Now;
						result = ((long)((now.ToUniversalTime().Ticks - 621355968000000000L) / 10000000L) <= (long)num);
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
