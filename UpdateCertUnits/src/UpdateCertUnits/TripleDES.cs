/*
 * Encrypts and decrypts strings with Triple DES in CBC mode with PKCS7 padding. The key comes from
 * a passphrase through GetMD5, and the IV comes from a resource string. Encrypt3DES turns UTF-8
 * text into Base64 ciphertext and Decrypt3DES reverses that, so both calls must be given the same
 * strKey. Each call builds and clears its own provider, so calls share no state.
 */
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
			MemoryStream cipherStream;
			CryptoStream cryptoStream;
			byte[] plainBytes;
			TripleDESCryptoServiceProvider tripleDESCryptoServiceProvider = new TripleDESCryptoServiceProvider();
			// The key bytes are the Base64 decoding of GetMD5's string; if that string doesn't
			// decode to a length Triple DES accepts, decoding or the Key setter throws.
			string keyHash = TripleDES.GetMD5(strKey);
			tripleDESCryptoServiceProvider.Key = Convert.FromBase64String(keyHash);
			tripleDESCryptoServiceProvider.IV = Convert.FromBase64String(Localization.StringResources.GetString(552));
			tripleDESCryptoServiceProvider.Mode = CipherMode.CBC;
			tripleDESCryptoServiceProvider.Padding = PaddingMode.PKCS7;
			cryptoTransform = tripleDESCryptoServiceProvider.CreateEncryptor(tripleDESCryptoServiceProvider.Key, tripleDESCryptoServiceProvider.IV);
			plainBytes = Encoding.UTF8.GetBytes(SourceData);
			cipherStream = new MemoryStream();
			cryptoStream = new CryptoStream(cipherStream, cryptoTransform, CryptoStreamMode.Write);
			cryptoStream.Write(plainBytes, 0, plainBytes.Length);
			// FlushFinalBlock pads and writes the last block; without it the final bytes would be
			// missing from the output.
			cryptoStream.FlushFinalBlock();
			cryptoStream.Close();
			tripleDESCryptoServiceProvider.Clear();
			cryptoTransform.Dispose();
			// MemoryStream.ToArray still returns the data after the CryptoStream has closed the
			// stream.
			string cipherText = Convert.ToBase64String(cipherStream.ToArray());
			cipherStream.Close();
			return cipherText;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string Decrypt3DES(string SourceData, string strKey)
		{
			ICryptoTransform cryptoTransform;
			MemoryStream plainStream;
			CryptoStream cryptoStream;
			byte[] cipherBytes;
			TripleDESCryptoServiceProvider tripleDESCryptoServiceProvider = new TripleDESCryptoServiceProvider();
			string keyHash = TripleDES.GetMD5(strKey);
			tripleDESCryptoServiceProvider.Key = Convert.FromBase64String(keyHash);
			tripleDESCryptoServiceProvider.IV = Convert.FromBase64String(Localization.StringResources.GetString(552));
			tripleDESCryptoServiceProvider.Mode = CipherMode.CBC;
			tripleDESCryptoServiceProvider.Padding = PaddingMode.PKCS7;
			cryptoTransform = tripleDESCryptoServiceProvider.CreateDecryptor(tripleDESCryptoServiceProvider.Key, tripleDESCryptoServiceProvider.IV);
			// SourceData must be Base64 as produced by Encrypt3DES, or a FormatException is
			// thrown.
			cipherBytes = Convert.FromBase64String(SourceData);
			plainStream = new MemoryStream();
			cryptoStream = new CryptoStream(plainStream, cryptoTransform, CryptoStreamMode.Write);
			cryptoStream.Write(cipherBytes, 0, cipherBytes.Length);
			// Padding is checked and removed here, which typically throws CryptographicException
			// when the key differs from the one used to encrypt or the data is corrupted.
			cryptoStream.FlushFinalBlock();
			cryptoStream.Close();
			tripleDESCryptoServiceProvider.Clear();
			cryptoTransform.Dispose();
			string plainText = Encoding.UTF8.GetString(plainStream.ToArray());
			plainStream.Close();
			return plainText;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetMD5(string sDataIn)
		{
			MD5CryptoServiceProvider md5CryptoServiceProvider = new MD5CryptoServiceProvider();
			byte[] inputBytes = Encoding.UTF8.GetBytes(sDataIn);
			byte[] hash = md5CryptoServiceProvider.ComputeHash(inputBytes);
			md5CryptoServiceProvider.Clear();
			string hex = "";
			// Each hash byte is formatted with a resource format string and left-padded with '0'
			// to at least two characters, so MD5's 16 bytes give at least 32 characters.
			for (ushort i = 0; i < hash.Length; i += 1)
			{
				hex = hex + hash[(int)i].ToString(Localization.StringResources.GetString(580)).PadLeft(2, '0');
			}
			return hex.ToLower();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TripleDES()
		{
		}
	}
}
