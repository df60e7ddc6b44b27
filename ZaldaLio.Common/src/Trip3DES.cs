/*
 * Encrypts and decrypts strings with Triple DES in ECB mode with PKCS7 padding, using UTF-8 for
 * text and Base64 for ciphertext. Both methods derive the key in the same way, from the MD5 hex
 * digest of Key. DecryptString therefore only reverses EncryptString output made with the same
 * Key. Each call overwrites _keyCode and the settings of the shared desCrypto instance.
 */
namespace ZaldaLio.Common {
	using System;
	using System.IO;
	using System.Security.Cryptography;
	using System.Text;

	public class Trip3DES
	{
		/// <summary>
		/// 能加密和解密的3重DES密钥
		/// </summary>
		private string _keyCode;

		private SymmetricAlgorithm desCrypto;

		public Trip3DES()
		{
			_keyCode="";
			desCrypto=new TripleDESCryptoServiceProvider();
		}

		/// <summary>
		/// 对字符串进行加密操作
		/// </summary>
		private static string Secret_Md5(string inputStr)
		{
			var mD5Crypto=System.Security.Cryptography.MD5.Create();
			var bytes=Encoding.UTF8.GetBytes(inputStr);
			var numArray=mD5Crypto.ComputeHash(bytes);
			var hashHex=new StringBuilder();
			var numArray1=numArray;
			for(var i=0; i<numArray1.Length; i++)
			{
				hashHex.Append(numArray1[i].ToString("x2"));
			}
			return hashHex.ToString();
		}

		/// <summary>
		/// 3重DES解密的方法
		/// </summary>
		public string DecryptString(string Value, string Key)
		{
			_keyCode=Secret_Md5(Key);
			// The 32-character hex digest is decoded as Base64 into 24 bytes, which is the Triple
			// DES key size.
			desCrypto.Key=Convert.FromBase64String(_keyCode);
			desCrypto.IV=Convert.FromBase64String("Ywj0xnCSJ/E=");
			desCrypto.Mode=CipherMode.ECB;
			desCrypto.Padding=PaddingMode.PKCS7;
			var cryptoTransform=desCrypto.CreateDecryptor(desCrypto.Key, desCrypto.IV);
			// Value must be valid Base64 covering whole 8-byte blocks; a wrong Key usually fails
			// at FlushFinalBlock with a padding error.
			var numArray=Convert.FromBase64String(Value);
			var output=new MemoryStream();
			var cryptoStream=new CryptoStream(output, cryptoTransform, CryptoStreamMode.Write);
			cryptoStream.Write(numArray, 0, numArray.Length);
			cryptoStream.FlushFinalBlock();
			cryptoStream.Close();
			return Encoding.UTF8.GetString(output.ToArray());
		}

		/// <summary>
		/// 3重DES加密的方法
		/// </summary>
		public string EncryptString(string Value, string Key)
		{
			_keyCode=Secret_Md5(Key);
			desCrypto.Key=Convert.FromBase64String(_keyCode);
			desCrypto.IV=Convert.FromBase64String("Ywj0xnCSJ/E=");
			desCrypto.Mode=CipherMode.ECB;
			desCrypto.Padding=PaddingMode.PKCS7;
			var cryptoTransform=desCrypto.CreateEncryptor(desCrypto.Key, desCrypto.IV);
			// An empty Value still produces one padding block: 8 bytes, or 12 Base64 characters.
			var bytes=Encoding.UTF8.GetBytes(Value);
			var output=new MemoryStream();
			var cryptoStream=new CryptoStream(output, cryptoTransform, CryptoStreamMode.Write);
			cryptoStream.Write(bytes, 0, bytes.Length);
			cryptoStream.FlushFinalBlock();
			cryptoStream.Close();
			return Convert.ToBase64String(output.ToArray());
		}
	}
}
