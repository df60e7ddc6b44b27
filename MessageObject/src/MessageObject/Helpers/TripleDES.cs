/*
 * Encrypts and decrypts strings with TripleDES in CBC mode and PKCS7 padding, passing ciphertext
 * as Base64. Both directions hash the key string with GetMD5, read that text as Base64 to get the
 * key, and use the same fixed IV. A value therefore decrypts only with the same key string.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace MessageObject.Helpers
{
	public class TripleDES
	{
		/// <summary>
		/// The methods below do not read this field; they use only the strKey they are given.
		/// </summary>
		public static readonly string key = lR2KGa6nQfEUU6ykRa.StringDecoder.ikhQPQs4TM(10456);  //定义密钥			


		/// <summary>
		/// 对字符串进行3DES加密
		/// </summary>
		/// <param name="SourceData">待加密的数据</param>
		/// <param name="strKey">密钥</param>
		public static string Encrypt3DES(string SourceData, string strKey)
		{
			SymmetricAlgorithm mCSP = new TripleDESCryptoServiceProvider();
			string mk0 = GetMD5(strKey);
			// The Key setter accepts only 16- or 24-byte keys; for example, 32 Base64 characters
			// decode to 24 bytes.
			mCSP.Key = Convert.FromBase64String(mk0);
			mCSP.IV = Convert.FromBase64String(lR2KGa6nQfEUU6ykRa.StringDecoder.ikhQPQs4TM(10422));
			mCSP.Mode = CipherMode.CBC;

			mCSP.Padding = PaddingMode.PKCS7;

			ICryptoTransform ct = mCSP.CreateEncryptor(mCSP.Key, mCSP.IV);

			byte[] byt = Encoding.UTF8.GetBytes(SourceData);

			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms, ct, CryptoStreamMode.Write);
			cs.Write(byt, 0, byt.Length);
			// FlushFinalBlock writes the PKCS7 padding, so the output is a multiple of 8 bytes: 5
			// input bytes give 8, and 8 give 16, which is 24 Base64 characters.
			cs.FlushFinalBlock();
			cs.Close();

			mCSP.Clear();
			ct.Dispose();

			// Closing the CryptoStream also closes ms, but MemoryStream.ToArray still returns the
			// data afterwards.
			string mstr = Convert.ToBase64String(ms.ToArray());
			ms.Close();

			return mstr;



		}
		/// <summary>
		/// 对字符串进行3DES解密
		/// </summary>
		/// <param name="SourceData">待解密的数据</param>
		/// <param name="strKey">密钥</param>
		public static string Decrypt3DES(string SourceData, string strKey)
		{
			SymmetricAlgorithm mCSP = new TripleDESCryptoServiceProvider();
			string mk0 = GetMD5(strKey);
			mCSP.Key = Convert.FromBase64String(mk0);
			mCSP.IV = Convert.FromBase64String(lR2KGa6nQfEUU6ykRa.StringDecoder.ikhQPQs4TM(10422));

			mCSP.Mode = CipherMode.CBC;

			mCSP.Padding = PaddingMode.PKCS7;

			ICryptoTransform ct = mCSP.CreateDecryptor(mCSP.Key, mCSP.IV);
			byte[] byt = Convert.FromBase64String(SourceData);

			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms, ct, CryptoStreamMode.Write);
			cs.Write(byt, 0, byt.Length);
			// A wrong key or damaged input usually fails the padding check here and throws
			// CryptographicException.
			cs.FlushFinalBlock();
			cs.Close();

			mCSP.Clear();
			ct.Dispose();

			string plainText = Encoding.UTF8.GetString(ms.ToArray());
			ms.Close();
			return plainText;
		}
		/// <summary>
		/// 返回与MD5加密值相关的字符串
		/// </summary>
		/// <param name="sDataIn">传入的要加密处理的字符串</param>
		public static string GetMD5(string sDataIn)
		{
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			byte[] bytValue, bytHash;
			bytValue = Encoding.UTF8.GetBytes(sDataIn);
			bytHash = md5.ComputeHash(bytValue);
			md5.Clear();
			string sTemp = "";
			for (int i = 0; i < bytHash.Length; i++)
			{
				// Each hash byte is formatted and padded to at least two characters, and the
				// joined text is lowercased.
				sTemp += bytHash[i].ToString(lR2KGa6nQfEUU6ykRa.StringDecoder.ikhQPQs4TM(10450)).PadLeft(2, '0');
			}
			return sTemp.ToLower();
		}
	}

}
