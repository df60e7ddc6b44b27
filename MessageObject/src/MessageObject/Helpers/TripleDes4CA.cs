/*
 * Offers two independent Triple DES schemes, each with Base64 string wrappers. The instance
 * methods use the key string's Encoding.Default bytes as the key and a static IV set once by the
 * static constructor, with the provider's default CBC mode and PKCS7 padding. The string wrappers
 * convert text with Encoding.Default and Base64 around those byte methods. The static Encrypt3DES
 * and Decrypt3DES hash the key text with MD5 into a 16-byte key and use ECB mode with UTF-8 text,
 * so data from one scheme cannot be read by the other.
 */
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
    /// <summary>
    /// Raw key text. Its Encoding.Default byte length must be 16 or 24, the sizes Triple DES
    /// accepts, or assigning Key throws. The parameterless constructor leaves it null, and the byte
    /// methods then throw.
    /// </summary>
    private readonly string encryptionKey;
    /// <summary>
    /// Shared by every instance; it must come out at 8 bytes, the Triple DES block size, or
    /// assigning IV throws.
    /// </summary>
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

    /// <summary>
    /// Writes all input through an encrypting CryptoStream into memory. FlushFinalBlock adds the
    /// padded last block, so the output length is the input length rounded up to the next multiple
    /// of 8, with a whole extra block when already aligned: 13 bytes give 16, and 16 give 24.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] EncryptionByteData(byte[] SourceData)
    {
      byte[] encrypted = null;
      try
      {
        TripleDESCryptoServiceProvider cryptoServiceProvider = new TripleDESCryptoServiceProvider();
        cryptoServiceProvider.Key = Encoding.Default.GetBytes(this.encryptionKey);
        cryptoServiceProvider.IV = TripleDES4CA.iv;
        MemoryStream cipherStream = new MemoryStream();
        ICryptoTransform ct = cryptoServiceProvider.CreateEncryptor();
        CryptoStream cryptoStream = new CryptoStream(cipherStream, ct, CryptoStreamMode.Write);
        cryptoStream.Write(SourceData, 0, SourceData.Length);
        cryptoStream.FlushFinalBlock();
        encrypted = cipherStream.ToArray();
      }
      catch (Exception ex)
      {
        throw ex;
      }
      return encrypted;
    }

    /// <summary>
    /// Reverses EncryptionByteData with the same key and IV; input that is not a whole number of
    /// 8-byte blocks, or that has invalid padding, throws at FlushFinalBlock.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] DecryptionByteData(byte[] SourceData)
    {
      byte[] decrypted = null;
      try
      {
        TripleDESCryptoServiceProvider cryptoServiceProvider = new TripleDESCryptoServiceProvider();
        cryptoServiceProvider.Key = Encoding.Default.GetBytes(this.encryptionKey);
        cryptoServiceProvider.IV = TripleDES4CA.iv;
        MemoryStream plainStream = new MemoryStream();
        ICryptoTransform ct = cryptoServiceProvider.CreateDecryptor();
        CryptoStream cryptoStream = new CryptoStream(plainStream, ct, CryptoStreamMode.Write);
        cryptoStream.Write(SourceData, 0, SourceData.Length);
        cryptoStream.FlushFinalBlock();
        decrypted = plainStream.ToArray();
      }
      catch (Exception ex)
      {
        throw ex;
      }
      return decrypted;
    }

    /// <summary>
    /// Encoding.Default depends on the platform and, on .NET Framework, on the system code page, so
    /// text round-trips reliably only where both ends share it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string EncryptionStringData(string SourceData)
    {
      try
      {
        byte[] plainBytes = Encoding.Default.GetBytes(SourceData);
        byte[] cipherBytes = this.EncryptionByteData(plainBytes);
        return Convert.ToBase64String(cipherBytes, 0, cipherBytes.Length);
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
        byte[] plainBytes = this.DecryptionByteData(Convert.FromBase64String(SourceData));
        return Encoding.Default.GetString(plainBytes, 0, plainBytes.Length);
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    /// <summary>
    /// MD5 yields 16 bytes, which Triple DES takes as a two-key key. Padding stays at the provider
    /// default of PKCS7, which matches Decrypt3DES.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string Encrypt3DES(string SourceData, string strKey)
    {
      TripleDESCryptoServiceProvider cryptoServiceProvider = new TripleDESCryptoServiceProvider();
      byte[] rgbKey = new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(strKey));
      cryptoServiceProvider.Key = rgbKey;
      cryptoServiceProvider.Mode = CipherMode.ECB;
      ICryptoTransform cryptoTransform = cryptoServiceProvider.CreateEncryptor();
      byte[] plainBytes = Encoding.UTF8.GetBytes(SourceData);
      return Convert.ToBase64String(cryptoTransform.TransformFinalBlock(plainBytes, 0, plainBytes.Length));
    }

    /// <summary>
    /// Any failure, such as bad Base64, a wrong key or bad padding, is swallowed and yields an
    /// empty string. An empty result therefore cannot be told apart from an encrypted empty string.
    /// </summary>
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

    /// <summary>
    /// Runs once before the class is first used and fixes the IV that both instance byte methods
    /// rely on.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static TripleDES4CA()
    {
      TripleDES4CA.iv = Encoding.Default.GetBytes(StringDecoder.ikhQPQs4TM(14422));
    }
  }
}
