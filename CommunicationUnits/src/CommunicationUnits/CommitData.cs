using System;
using System.Text;
using Cryptography;
using GuidEncoding;
using MessageObject.DateBean;

namespace CommunicationUnits
{
    public class CommitData
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void CollectData(CommitDataEnity content)
        {
            // The same JSON text is both signed and encrypted, so the signature covers exactly
            // what the receiver decrypts.
            string key = Newtonsoft.Json.JsonConvert.SerializeObject(content);
            string signatureValue = CryptoHelper.RSASign(key);
            Guid guid = Guid.NewGuid();
            // One GUID per call yields both the encryption key and the tag, so the two must always
            // come from the same guid.
            string mixedKeyValue = Encoding.UTF8.GetString(GuidHelper.EncodeGuid(guid, 51 * 5 - 0));

            string tag = GuidHelper.ToBase64Guid(guid);
            string encryptValue = CryptoHelper.EncryptTripleDes(key, mixedKeyValue);
            // Built by concatenation without escaping, so none of the three values may contain a
            // quote or backslash.
            String data = "{\"signatureCert\":\"" + encryptValue + "\",\"encryptionEnvceloped\":\"" + signatureValue + "\",\"tag\":\"" + tag + "\"}";
            CertRest.DoCommitData(data);
        }
    }
}
