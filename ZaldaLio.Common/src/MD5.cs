/*
 * Provides static string transforms with no state shared between calls. Secret and DeSecret apply
 * a reversible character shift written as swapped hex pairs. MD5Encrypt and SecretString produce
 * MD5 hex digests. Encry applies Triple DES with a key derived from the MD5 hex of KeyGuid.
 */
namespace ZaldaLio.Common {
	using System;
	using System.IO;
	using System.Security.Cryptography;
	using System.Text;

	public class MD5
	{
		/// <summary>
		/// 解密
		/// </summary>
		public static string DeSecret(string inStr)
		{
			var str="";
			var str1="";
			var chrArray=inStr.ToCharArray();
			var length=chrArray.Length;
			var pos=0;
			// Undoes Secret two characters at a time, so the input needs even length; length1
			// equals the offset Secret used for that position. Example: "94" becomes the pair
			// "49", which is 73, and 73-7-1 gives 65, 'A'.
			while(pos<length)
			{
				str1=chrArray[pos].ToString();
				pos++;
				str1=chrArray[pos].ToString()+str1;
				var charCode=int.Parse(str1, System.Globalization.NumberStyles.HexNumber);
				var length1=(length-pos+1)/2;
				str=str+((char)(charCode-7-length1)).ToString();
				pos++;
			}
			return str;
		}

		public static string Encry(string str, string KeyGuid, DateTime dt)
		{
			var mD5Crypto=System.Security.Cryptography.MD5.Create();
			var bytes=Encoding.UTF8.GetBytes(KeyGuid);
			var numArray=mD5Crypto.ComputeHash(bytes);
			var keyHashHex=new StringBuilder();
			var numArray1=numArray;
			for(var i=0; i<numArray1.Length; i++)
			{
				keyHashHex.Append(numArray1[i].ToString("x2"));
			}
			mD5Crypto.Clear();
			var base64String=keyHashHex.ToString();
			var triple3DESCryptoServiceProvider=new TripleDESCryptoServiceProvider();
			// The 32 hex characters are read as Base64, giving 24 bytes, which is a valid Triple
			// DES key length.
			triple3DESCryptoServiceProvider.Key=Convert.FromBase64String(base64String);
			triple3DESCryptoServiceProvider.IV=Convert.FromBase64String("Ywj0xnCSJ/E=");
			triple3DESCryptoServiceProvider.Mode=CipherMode.ECB;
			triple3DESCryptoServiceProvider.Padding=PaddingMode.PKCS7;
			var cryptoTransform=triple3DESCryptoServiceProvider.CreateEncryptor(triple3DESCryptoServiceProvider.Key, triple3DESCryptoServiceProvider.IV);
			var bytes1=Encoding.UTF8.GetBytes(str);
			var output=new MemoryStream();
			var cryptoStream=new CryptoStream(output, cryptoTransform, CryptoStreamMode.Write);
			cryptoStream.Write(bytes1, 0, bytes1.Length);
			cryptoStream.FlushFinalBlock();
			cryptoStream.Close();
			triple3DESCryptoServiceProvider.Clear();
			cryptoTransform.Dispose();
			var base64String1=Convert.ToBase64String(output.ToArray());
			output.Close();
			return base64String1;
		}

		/// <summary>
		/// MD5对原始数据进行加密操作
		/// </summary>
		public static string MD5Encrypt(string str)
		{
			if(string.IsNullOrEmpty(str))
			{
				// Null and empty input come back unchanged and are not hashed.
				return str;
			}
			// Encoding.Default depends on the runtime and the system, so non-ASCII text may hash
			// differently elsewhere.
			var bytes=Encoding.Default.GetBytes(str);
			bytes=(new System.Security.Cryptography.MD5CryptoServiceProvider()).ComputeHash(bytes);
			var str1="";
			var pos=0;
			while(pos<bytes.Length)
			{
				str1=str1+bytes[pos].ToString("X").PadLeft(2, '0');
				pos++;
			}
			return str1;
		}

		/// <summary>
		/// 加密
		/// </summary>
		public static string Secret(string inStr)
		{
			var str="";
			var str1="";
			var chrArray=inStr.ToCharArray();
			var length=chrArray.Length;
			var pos=0;
			while(pos<length)
			{
				// Each character is shifted by 7 plus its distance from the end, and its two hex
				// digits are written reversed. For "A" alone: 65+7+1 gives 73, which is 0x49,
				// written as "94".
				str1=(chrArray[pos]+7+length-pos).ToString("x2");
				str=str+str1.Substring(1, 1)+str1.Substring(0, 1);
				pos++;
			}
			return str;
		}

		/// <summary>
		/// 字符串MD5加密
		/// </summary>
		public static string SecretString(string srcString)
		{
			var encoding=Encoding.GetEncoding("Unicode");
			return SecretString(srcString, encoding);
		}

		private static string SecretString(string input, Encoding encoding)
		{
			var bytes=encoding.GetBytes(input);
			// Removing the dashes and lowering the case gives 32 lowercase hex characters from the
			// digest of the UTF-16 bytes.
			var str=BitConverter.ToString((new System.Security.Cryptography.MD5CryptoServiceProvider()).ComputeHash(bytes));
			str=str.Replace("-", "");
			return str.ToLower();
		}
	}
}
