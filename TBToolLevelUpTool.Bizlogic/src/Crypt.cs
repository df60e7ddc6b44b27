/*
 * Computes file fingerprints: MD5 as Base64 and SHA-1 as uppercase hex without separators. Each
 * fingerprint has a Check method that compares it with an expected string by exact, case-sensitive
 * equality.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace TBToolLevelUpTool.Bizlogic
{
	public class Crypt
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CheckMd5(string filePath, string value)
		{
			// A missing file makes File.Open throw here rather than return false.
			if (Crypt.MD5(filePath) == value)
			{
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string MD5(string FilePath)
		{
			byte[] hash_byte = null;
			// FileShare.Read allows other readers but fails if another process holds the file open
			// for writing.
			using (FileStream fs = File.Open(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				hash_byte = System.Security.Cryptography.MD5.Create().ComputeHash(fs);
				fs.Close();
			}
			if (hash_byte != null)
				return Convert.ToBase64String(hash_byte);
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CheckHashFile(string filePath, string value)
		{
			if (Crypt.HashFile(filePath) == value)
			{
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string HashFile(string strFileName)
		{
			// A missing file yields "" instead of an exception.
			if (!File.Exists(strFileName))
			{
				return "";
			}
			string fileHash = "";
			FileStream fileStream = null;
			SHA1CryptoServiceProvider cryptoServiceProvider = new SHA1CryptoServiceProvider();
			try
			{
				// FileShare.ReadWrite lets the file be hashed even while another process writes
				// it.
				fileStream = new FileStream(strFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				// BitConverter gives "AB-CD-…"; removing the dashes leaves 40 uppercase hex
				// characters for SHA-1.
				fileHash = BitConverter.ToString(cryptoServiceProvider.ComputeHash(fileStream)).Replace("-", "");
			}
			catch (Exception ex)
			{

				// Rewrapped as a plain Exception whose message adds the file path.
				throw new Exception(ex.Message + "'error file path:" + strFileName);
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
				}
			}
			return fileHash;
		}
	}
}
