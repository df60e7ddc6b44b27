using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace Alvorio.QB.QingBiaoCommon
{
    /// <summary>
    /// The maker's AES helper (missing from the first commit), as XmlHelper calls it to read the encrypted
    /// settings file QingBiaoApp.ini: the file's text is Base64 of AES-CBC (PKCS7) ciphertext. The maker's key
    /// is not in the first commit, so key and IV come from the program's settings "QingBiaoAppAESKey" and
    /// "QingBiaoAppAESIV" (UTF-8 text, 16/24/32 and 16 bytes); without them nothing can be decrypted.
    /// </summary>
    public class AES
    {
        public string AESDecrypt(string cipherText)
        {
            string key = ConfigurationManager.AppSettings["QingBiaoAppAESKey"];
            string iv = ConfigurationManager.AppSettings["QingBiaoAppAESIV"];
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(iv))
                throw new InvalidOperationException("QingBiaoAppAESKey/QingBiaoAppAESIV are not set");
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = Encoding.UTF8.GetBytes(iv);
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                byte[] data = Convert.FromBase64String(cipherText.Trim());
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
