using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UpdateCertUnits.Util;

namespace UpdateCertUnits
{
	public class TripleDES
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string Encrypt3DES(string SourceData, string strKey)
		{
			ICryptoTransform cryptoTransform;
			MemoryStream memoryStream;
			CryptoStream cryptoStream;
			byte[] bytes;
			TripleDESCryptoServiceProvider tripleDESCryptoServiceProvider = new TripleDESCryptoServiceProvider();
			string md = TripleDES.GetMD5(strKey);
			tripleDESCryptoServiceProvider.Key = Convert.FromBase64String(md);
			tripleDESCryptoServiceProvider.IV = Convert.FromBase64String(Localization.StringResources.GetString(552));
			tripleDESCryptoServiceProvider.Mode = CipherMode.CBC;
			tripleDESCryptoServiceProvider.Padding = PaddingMode.PKCS7;
			cryptoTransform = tripleDESCryptoServiceProvider.CreateEncryptor(tripleDESCryptoServiceProvider.Key, tripleDESCryptoServiceProvider.IV);
			bytes = Encoding.UTF8.GetBytes(SourceData);
			memoryStream = new MemoryStream();
			cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write);
			cryptoStream.Write(bytes, 0, bytes.Length);
			cryptoStream.FlushFinalBlock();
			cryptoStream.Close();
			tripleDESCryptoServiceProvider.Clear();
			cryptoTransform.Dispose();
			string result = Convert.ToBase64String(memoryStream.ToArray());
			memoryStream.Close();
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string Decrypt3DES(string SourceData, string strKey)
		{
			ICryptoTransform cryptoTransform;
			MemoryStream memoryStream;
			CryptoStream cryptoStream;
			byte[] bytes;
			TripleDESCryptoServiceProvider tripleDESCryptoServiceProvider = new TripleDESCryptoServiceProvider();
			string md = TripleDES.GetMD5(strKey);
			tripleDESCryptoServiceProvider.Key = Convert.FromBase64String(md);
			tripleDESCryptoServiceProvider.IV = Convert.FromBase64String(Localization.StringResources.GetString(552));
			tripleDESCryptoServiceProvider.Mode = CipherMode.CBC;
			tripleDESCryptoServiceProvider.Padding = PaddingMode.PKCS7;
			cryptoTransform = tripleDESCryptoServiceProvider.CreateDecryptor(tripleDESCryptoServiceProvider.Key, tripleDESCryptoServiceProvider.IV);
			bytes = Convert.FromBase64String(SourceData);
			memoryStream = new MemoryStream();
			cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write);
			cryptoStream.Write(bytes, 0, bytes.Length);
			cryptoStream.FlushFinalBlock();
			cryptoStream.Close();
			tripleDESCryptoServiceProvider.Clear();
			cryptoTransform.Dispose();
			string plainText = Encoding.UTF8.GetString(memoryStream.ToArray());
			memoryStream.Close();
			return plainText;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetMD5(string sDataIn)
		{
			MD5CryptoServiceProvider md5CryptoServiceProvider = new MD5CryptoServiceProvider();
			byte[] bytes = Encoding.UTF8.GetBytes(sDataIn);
			byte[] source = md5CryptoServiceProvider.ComputeHash(bytes);
			md5CryptoServiceProvider.Clear();
			string hex = "";
			for (ushort i = 0; i < source.Length; i += 1)
			{
				hex = hex + source[(int)i].ToString(Localization.StringResources.GetString(580)).PadLeft(2, '0');
			}
			return hex.ToLower();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TripleDES()
		{
		}
	}
}
