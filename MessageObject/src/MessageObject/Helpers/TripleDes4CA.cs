using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using lR2KGa6nQfEUU6ykRa;

namespace MessageObject.Helpers
{
  public class TripleDES4CA
  {
    private readonly string encryptionKey;
    private static readonly byte[] iv;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public TripleDES4CA()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public TripleDES4CA(string EncryptionString)
    {
      this.encryptionKey = EncryptionString;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] EncryptionByteData(byte[] SourceData)
    {
      byte[] encrypted = null;
      try
      {
        TripleDESCryptoServiceProvider cryptoServiceProvider = new TripleDESCryptoServiceProvider();
        cryptoServiceProvider.Key = Encoding.Default.GetBytes(this.encryptionKey);
        cryptoServiceProvider.IV = TripleDES4CA.iv;
        MemoryStream memoryStream = new MemoryStream();
        ICryptoTransform ct = cryptoServiceProvider.CreateEncryptor();
        CryptoStream cryptoStream = new CryptoStream(memoryStream, ct, CryptoStreamMode.Write);
        cryptoStream.Write(SourceData, 0, SourceData.Length);
        cryptoStream.FlushFinalBlock();
        encrypted = memoryStream.ToArray();
      }
      catch (Exception ex)
      {
        throw ex;
      }
      return encrypted;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] DecryptionByteData(byte[] SourceData)
    {
      byte[] decrypted = null;
      try
      {
        TripleDESCryptoServiceProvider cryptoServiceProvider = new TripleDESCryptoServiceProvider();
        cryptoServiceProvider.Key = Encoding.Default.GetBytes(this.encryptionKey);
        cryptoServiceProvider.IV = TripleDES4CA.iv;
        MemoryStream memoryStream = new MemoryStream();
        ICryptoTransform ct = cryptoServiceProvider.CreateDecryptor();
        CryptoStream cryptoStream = new CryptoStream(memoryStream, ct, CryptoStreamMode.Write);
        cryptoStream.Write(SourceData, 0, SourceData.Length);
        cryptoStream.FlushFinalBlock();
        decrypted = memoryStream.ToArray();
      }
      catch (Exception ex)
      {
        throw ex;
      }
      return decrypted;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string EncryptionStringData(string SourceData)
    {
      try
      {
        byte[] bytes = Encoding.Default.GetBytes(SourceData);
        byte[] inArray = this.EncryptionByteData(bytes);
        return Convert.ToBase64String(inArray, 0, inArray.Length);
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string DecryptionStringdata(string SourceData)
    {
      try
      {
        byte[] inArray = this.DecryptionByteData(Convert.FromBase64String(SourceData));
        return Encoding.Default.GetString(inArray, 0, inArray.Length);
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string Encrypt3DES(string SourceData, string strKey)
    {
      TripleDESCryptoServiceProvider cryptoServiceProvider = new TripleDESCryptoServiceProvider();
      byte[] rgbKey = new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(strKey));
      cryptoServiceProvider.Key = rgbKey;
      cryptoServiceProvider.Mode = CipherMode.ECB;
      ICryptoTransform cryptoTransform = cryptoServiceProvider.CreateEncryptor();
      byte[] bytes = Encoding.UTF8.GetBytes(SourceData);
      return Convert.ToBase64String(cryptoTransform.TransformFinalBlock(bytes, 0, bytes.Length));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string Decrypt3DES(string SourceData, string strKey)
    {
      TripleDESCryptoServiceProvider cryptoServiceProvider = new TripleDESCryptoServiceProvider();
      byte[] rgbKey = new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(strKey));
      cryptoServiceProvider.Key = rgbKey;
      cryptoServiceProvider.Mode = CipherMode.ECB;
      cryptoServiceProvider.Padding = PaddingMode.PKCS7;
      ICryptoTransform cryptoTransform = cryptoServiceProvider.CreateDecryptor();
      string plainText = "";
      try
      {
        byte[] inputBuffer = Convert.FromBase64String(SourceData);
        plainText = Encoding.UTF8.GetString(cryptoTransform.TransformFinalBlock(inputBuffer, 0, inputBuffer.Length));
      }
      catch
      {
      }
      return plainText;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static TripleDES4CA()
    {
      TripleDES4CA.iv = Encoding.Default.GetBytes(StringDecoder.ikhQPQs4TM(14422));
    }
  }
}
