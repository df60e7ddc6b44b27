using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace Cryptography {
  /// <summary>
  /// RSASign was missing from the first commit; CommitData.CollectData calls it to sign the JSON
  /// usage report that it sends with the 3DES-encrypted copy. The signing key is the maker's and
  /// is not in the code: it is read from the setting "CommunicationUnits.CommitSignKey" (an RSA
  /// key in .NET XML form, private part included). It signs the UTF-8 bytes with SHA-256 and
  /// PKCS#1 v1.5 and returns Base64. Without the setting it throws, so nothing is sent.
  /// </summary>
  internal partial class CryptoHelper {
    public static string RSASign(string content) {
      string keyXml = ConfigurationManager.AppSettings["CommunicationUnits.CommitSignKey"];
      if (string.IsNullOrEmpty(keyXml))
        throw new InvalidOperationException("CommunicationUnits.CommitSignKey is not set");
      using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider()) {
        rsa.FromXmlString(keyXml);
        byte[] signature = rsa.SignData(Encoding.UTF8.GetBytes(content), CryptoConfig.MapNameToOID("SHA256"));
        return Convert.ToBase64String(signature);
      }
    }
  }
}
