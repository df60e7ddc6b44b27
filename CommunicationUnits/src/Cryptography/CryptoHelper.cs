/*
 * Encrypts and decrypts strings with Triple DES in CBC mode with PKCS7 padding. The key comes from
 * the MD5 hex digest of a passphrase, and the IV is the same constant in both methods. Encryption
 * takes UTF-8 text and returns Base64, and decryption reverses both steps, so the two must be
 * given the same passphrase.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace Cryptography {
  internal partial class CryptoHelper {
    public static string EncryptTripleDes(string encryptString, string encryptKey){
      SymmetricAlgorithm mCSP = new TripleDESCryptoServiceProvider();
      // The 32 lowercase hex characters are all valid Base64 characters, so decoding them yields
      // 24 bytes, the Triple DES key size.
      string key = ComputeMd5Hex(encryptKey);
      mCSP.Key = Convert.FromBase64String(key);
      mCSP.IV = Convert.FromBase64String("AQIDBAUGBwg=");
      mCSP.Mode = CipherMode.CBC;
      mCSP.Padding = PaddingMode.PKCS7;
      ICryptoTransform ct = mCSP.CreateEncryptor(mCSP.Key, mCSP.IV);

      Byte[] byt = Encoding.UTF8.GetBytes(encryptString);

      MemoryStream ms = new MemoryStream();

      CryptoStream cs = new CryptoStream(ms, ct, CryptoStreamMode.Write);

      cs.Write(byt, 0, byt.Length);
      // FlushFinalBlock writes the padded last block; reading ms before it would lose the final
      // bytes.
      cs.FlushFinalBlock();
      cs.Close();
      mCSP.Clear();
      ct.Dispose();

      string result = Convert.ToBase64String(ms.ToArray());

      ms.Close();
      return result;
    }

    public static string DecryptTripleDes(string decryptString, string decryptKey){
      SymmetricAlgorithm mCSP = new TripleDESCryptoServiceProvider();
      string key = ComputeMd5Hex(decryptKey);
      mCSP.Key = Convert.FromBase64String(key);
      mCSP.IV = Convert.FromBase64String("AQIDBAUGBwg=");
      mCSP.Mode = CipherMode.CBC;
      mCSP.Padding = PaddingMode.PKCS7;
      ICryptoTransform ct = mCSP.CreateDecryptor(mCSP.Key, mCSP.IV);

      // The input must be Base64 as produced by EncryptTripleDes, or FormatException is thrown. A
      // wrong key typically fails at FlushFinalBlock, when the padding is checked.
      Byte[] byt = Convert.FromBase64String(decryptString);

      MemoryStream ms = new MemoryStream();
      CryptoStream cs = new CryptoStream(ms, ct, CryptoStreamMode.Write);
      cs.Write(byt, 0, byt.Length);
      cs.FlushFinalBlock();
      cs.Close();
      mCSP.Clear();
      ct.Dispose();

      string result = Encoding.UTF8.GetString(ms.ToArray());
      ms.Close();
      return result;
    }

    public static string ComputeMd5Hex(string token)
    {
      MD5CryptoServiceProvider m5 = new MD5CryptoServiceProvider();

      byte[] inputBye = Encoding.UTF8.GetBytes(token);
      byte[] outputBye = m5.ComputeHash(inputBye);
      m5.Clear();

      string hex = "";
      for (int i = 0; i < outputBye.Length; i++)
      {
        // Each byte becomes two uppercase hex digits, zero-padded for values under 16 (0x0A gives
        // "0A"), and the whole string is lowercased afterwards.
        hex += outputBye[i].ToString("X").PadLeft(2, '0');
      }
      return hex.ToLower();
    }
  }
}
