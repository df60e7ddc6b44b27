/*
 * Switches encryption and hashing between two families using the IsEncrypt app setting. When the
 * setting is exactly "1", the SM4 and SM3 helpers are used; otherwise 3DES, MD5 or SHA1 are used.
 * The setting is read at call time, not cached. EncodeJson and DecodeJson form a pair: the first
 * wraps an SM4 cipher in a small JSON object, which the second parses into ParamInfo. A bare 3DES
 * cipher fails to parse and is decrypted directly. DecodeNode takes the switch as an argument
 * instead of reading configuration.
 */
using System;
using System.Configuration;
using System.Text;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace ZaldaLio.Common
{
    public class CryptData
    {
        /// <summary>
        /// 获取文件的Hashmode
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static int GetFileHashMode(HashMode mode = HashMode.SHA1)
        {
            // A missing setting gives null and, like any value other than "1", returns the
            // caller's mode as an int. With "1" the mode argument is ignored and 3 (SM3) is
            // returned.
            if (ConfigurationManager.AppSettings["IsEncrypt"] == "1")
            {
                return (int)(HashMode.SM3);
            }
            else
            {
                return (int)mode;
            }
        }
        public enum HashMode
        {
            SHA1 = 0,
            MD5 = 1,
            SM3 = 3
        }
        #region 类公有函数
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="str">待加密字符串</param>
        /// <param name="key">秘钥</param>
        /// <returns></returns>
        public string EnCode(string str, string key)
        {
            // The same key string goes to whichever cipher is chosen, so text encrypted under one
            // setting must be decoded under the same setting.
            if (ConfigurationManager.AppSettings["IsEncrypt"] == "1")
            {
                GMCryptoUti.SM4Utils sm4 = new GMCryptoUti.SM4Utils();
                return sm4.EncryptString(str, key);
            }
            else
            {
                Trip3DES t3 = new Trip3DES();
                return t3.EncryptString(str, key);
            }
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="str">待解密字符串</param>
        /// <param name="key">秘钥</param>
        /// <returns>解密的字符串</returns>
        public string DeCode(string str, string key)
        {
            if (ConfigurationManager.AppSettings["IsEncrypt"] == "1")
            {
                GMCryptoUti.SM4Utils sm4 = new GMCryptoUti.SM4Utils();
                return sm4.DecryptString(str, key);
            }
            else
            {
                Trip3DES t3 = new Trip3DES();
                return t3.DecryptString(str, key);
            }
        }

        public static string Encry(string str, string KeyGuid, DateTime dt)
        {
            if (ConfigurationManager.AppSettings["IsEncrypt"] == "1")
            {
                return GMCryptoUti.SM3Digest.Encry(str, KeyGuid, dt);
            }
            else
            {
                return MD5.Encry(str, KeyGuid, dt);
            }
        }

        #region 加解密通讯JSON格式函数

        /// <summary>
        /// Example: {"param":"X","mode":"sm4",...} parses, and X goes to DeCode. A bare 3DES cipher
        /// is not JSON, so the catch decrypts it with 3DES. Parsed JSON whose mode is not "sm4"
        /// yields an empty string.
        /// </summary>
        public static string DecodeJson(string value, string key)
        {
            ParamInfo param;
            try
            {
                param = JsonConvert.DeserializeObject<ParamInfo>(value);
            }
            catch
            {
                return new Trip3DES().DecryptString(value, key);
            }

            if (param.mode.Equals("sm4"))
            {
                // DeCode checks IsEncrypt again, so with the setting off this branch decrypts
                // param with 3DES despite the sm4 tag.
                return new CryptData().DeCode(param.param, key);
            }
            else
            {
                return "";
            }
        }

        public static string EncodeJson(string value, string key)
        {
            if (ConfigurationManager.AppSettings["IsEncrypt"] == "1")
            {
                // The type field is always "pdf"; DecodeJson reads only param and mode.
                return "{\"param\":\"" + new CryptData().EnCode(value, key) + "\",\"mode\":\"sm4\",\"type\":\"pdf\"}";
            }
            else
            {
                return new CryptData().EnCode(value, key);
            }
        }
        #endregion

        public static string EncodeByte(byte[] bts)
        {
            if (ConfigurationManager.AppSettings["IsEncrypt"] == "1")
            {
                return new UTF8Encoding().GetString(GMCryptoUti.SM3Digest.EncryptByte(bts));
            }
            else
            {
                return Convert.ToBase64String(System.Security.Cryptography.MD5.Create().ComputeHash(bts));
            }

        }

        /// <summary>
        /// bysRtn must hold at least 32 bytes: the first 16 are the SM4 key and the next 16 the CBC
        /// IV. The cipher is Base64, and the plaintext is read back as UTF-8. Any IsEncrypt value
        /// other than "1" returns the cipher unchanged.
        /// </summary>
        public static string DecodeNode(string cipher, byte[] bysRtn, string IsEncrypt)
        {
            if (IsEncrypt == "1")
            {
                byte[] encryptData = Convert.FromBase64String(cipher);

                byte[] sm4Key = new byte[16];
                byte[] iv = new byte[16];
                Array.Copy(bysRtn, sm4Key, 16);
                Array.Copy(bysRtn, 16, iv, 0, 16);
                GMCryptoUti.SM4_Context ctx = new GMCryptoUti.SM4_Context();
                ctx.isPadding = true;
                ctx.mode = 0;

                GMCryptoUti.SM4 sm4 = new GMCryptoUti.SM4();

                // The decryption key schedule is stored in ctx, which sm4_crypt_cbc then reads, so
                // this call must come first.
                sm4.sm4_setkey_dec(ctx, sm4Key);
                byte[] decrypted = sm4.sm4_crypt_cbc(ctx, iv, encryptData);

                return Encoding.UTF8.GetString(decrypted);
            }
            else
            {
                return cipher;
            }
        }





        #endregion
    }
}
