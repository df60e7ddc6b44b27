/*
 * Encrypts and decrypts UTF-8 text with TripleDES, using a key derived by hashing a passphrase
 * with MD5 and exchanging the ciphertext as Base64. All calls on one instance share mCSP and sKey,
 * and each call sets the key, IV, mode and padding again before use. The "4One" methods pass a
 * fixed passphrase to the general methods.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace Alvorio.QB.ZLGLCommon
{
	public class Trip3DES
	{
		private SymmetricAlgorithm mCSP;

		private const string sIV = "qcDY61+aPLw=";

		private string sKey;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string DecryptString(string Value, string Key)
		{
			sKey = GetMD5_Str(Key);
			// The formatted hash text is read as Base64. It must decode to a key length TripleDES
			// accepts, 16 or 24 bytes; 32 Base64 characters give 24 bytes. Any other length throws
			// here.
			mCSP.Key = Convert.FromBase64String(sKey);
			mCSP.IV = Convert.FromBase64String(EncryptedStrings.Get(2074));
			// In ECB mode each 8-byte block is processed on its own, so the IV assigned above has
			// no effect on the output.
			mCSP.Mode = CipherMode.ECB;
			mCSP.Padding = PaddingMode.PKCS7;
			ICryptoTransform cryptoTransform = mCSP.CreateDecryptor(mCSP.Key, mCSP.IV);
			byte[] cipherBytes = Convert.FromBase64String(Value);
			MemoryStream plainStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(plainStream, cryptoTransform, CryptoStreamMode.Write);
			cryptoStream.Write(cipherBytes, 0, cipherBytes.Length);
			// FlushFinalBlock writes the last block: it removes the PKCS7 padding when decrypting
			// and adds it when encrypting. Without this step the output would be missing its final
			// bytes.
			cryptoStream.FlushFinalBlock();
			cryptoStream.Close();
			// Decoding assumes the plaintext was UTF-8, which matches what EncryptString writes.
			return Encoding.UTF8.GetString(plainStream.ToArray());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string EncryptString(string Value, string Key)
		{
			sKey = GetMD5_Str(Key);
			mCSP.Key = Convert.FromBase64String(sKey);
			mCSP.IV = Convert.FromBase64String(EncryptedStrings.Get(2102));
			mCSP.Mode = CipherMode.ECB;
			mCSP.Padding = PaddingMode.PKCS7;
			ICryptoTransform cryptoTransform = mCSP.CreateEncryptor(mCSP.Key, mCSP.IV);
			byte[] plainBytes = Encoding.UTF8.GetBytes(Value);
			MemoryStream cipherStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(cipherStream, cryptoTransform, CryptoStreamMode.Write);
			cryptoStream.Write(plainBytes, 0, plainBytes.Length);
			cryptoStream.FlushFinalBlock();
			cryptoStream.Close();
			return Convert.ToBase64String(cipherStream.ToArray());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string DecryptString4One(string Value)
		{
			return DecryptString(Value, EncryptedStrings.Get(2130));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string EncryptString4One(string Value)
		{
			return EncryptString(Value, EncryptedStrings.Get(2160));
		}

		/// <summary>
		/// Hashes the UTF-8 bytes of str and formats each of the 16 hash bytes with the same format
		/// string, then joins the parts into one string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetMD5_Str(string str)
		{
			MD5 md5 = MD5.Create();
			byte[] bytes = Encoding.UTF8.GetBytes(str);
			byte[] hash = md5.ComputeHash(bytes);
			StringBuilder hexBuilder = new StringBuilder();
			foreach (byte b in hash)
			{
				hexBuilder.Append(b.ToString(EncryptedStrings.Get(2190)));
			}
			return hexBuilder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Trip3DES()
		{
			mCSP = new TripleDESCryptoServiceProvider();
			sKey = "";
		}
	}
}
