/*
 * Converts text or bytes to Base64 with '+' and '/' replaced by '-' and '_', keeping the '='
 * padding. Null or empty input gives an empty string instead of throwing, and ToBase64URLSafe
 * simply forwards to the string overload.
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
	public class Base64URLSafe
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string Encode(string text)
		{
			string result;
			if (string.IsNullOrEmpty(text))
			{
				result = "";
			}
			else
			{
				// Text is encoded as UTF-8 first, so a non-ASCII character takes several bytes.
				byte[] bytes = Encoding.UTF8.GetBytes(text);
				string base64 = Convert.ToBase64String(bytes);
				base64 = base64.Replace('+', '-').Replace('/', '_');
				result = base64;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ToBase64URLSafe(string str)
		{
			return Base64URLSafe.Encode(str);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string Encode(byte[] bs)
		{
			string result;
			if (bs == null || bs.Length == 0)
			{
				result = "";
			}
			else
			{
				string base64 = Convert.ToBase64String(bs);
				// Example: the bytes FB FF encode as "+/8=" and come out as "-_8=".
				base64 = base64.Replace('+', '-').Replace('/', '_');
				result = base64;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Base64URLSafe()
		{
		}
	}
}
