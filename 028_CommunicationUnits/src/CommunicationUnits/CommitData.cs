using System;
using System.Text;

namespace CommunicationUnits
{
    public class CommitData
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void CollectData(CommitDataEnity content)
        {
            string key = Newtonsoft.Json.JsonConvert.SerializeObject(content);
            string signatureValue = CryptoHelper.RSASign(key);
            Guid guid = Guid.NewGuid();
            string mixedKeyValue = Encoding.UTF8.GetString(GuidHelper.HEXStringToBinary(guid, 51 * 5 - 0));

            string tag = GuidHelper.MakeHmacHexStringWithMixedKey(guid);
            string encryptValue = CryptoHelper.EncryptSDES(key, mixedKeyValue);
            String data = "{\"signatureCert\":\"" + encryptValue + "\",\"encryptionEnvceloped\":\"" + signatureValue + "\",\"tag\":\"" + tag + "\"}";
            CertRest.DoCommitData(data);
        }
    }
}
