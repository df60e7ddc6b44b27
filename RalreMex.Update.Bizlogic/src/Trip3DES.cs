/*
 * TripleDES string encryption with a key derived from a string: the string is hashed with MD5, the
 * hash bytes are formatted into text and that text is base64-decoded into the key. EncryptString
 * and DecryptString share one algorithm instance and reset its key, IV, mode and padding on each
 * call, and the 4One variants supply fixed key strings. EncryptString returns plain base64, which
 * DecryptString takes back.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace RalreMex.Update.Bizlogic
{
    /// <summary>
    /// 3DES加解密的实现方式
    /// </summary>
    public class Trip3DES
    {
        private const string sIV = "qcDY61+aPLw=";
        /// <summary>
        /// Shared by every call on this instance and reconfigured each time, so one Trip3DES object
        /// should not be used from several threads at once.
        /// </summary>
        private SymmetricAlgorithm mCSP;
        /// <summary>
        /// Holds the derived key text from the most recent call; each call overwrites it.
        /// </summary>
        private string sKey;

        /// <summary>
        /// 构造函数
        /// </summary>
        public Trip3DES()
        {
            //采用3DES（TripleDES）方式加密。

            mCSP = new TripleDESCryptoServiceProvider();
            this.sKey = "";
        }//end constructor

        /// <summary>
        /// 对字符串进行解密
        /// </summary>
        /// <param name="Value">要解密的字符串</param>
        /// <param name="Key">密钥字符串对</param>
        /// <returns>解密后的字符串</returns>
        public string DecryptString(string Value, string Key)
        {

            sKey = GetMD5_Str(Key);
            mCSP.Key = Convert.FromBase64String(sKey);
            // ECB mode ignores the IV, so this value does not change the result.
            mCSP.IV = Convert.FromBase64String(b.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(614));
            mCSP.Mode = CipherMode.ECB;
            mCSP.Padding = PaddingMode.PKCS7;
            ICryptoTransform ct = mCSP.CreateDecryptor(mCSP.Key, mCSP.IV);
            // Value must be base64; a wrong key usually surfaces as a CryptographicException from
            // FlushFinalBlock when the PKCS7 padding does not check out, and nothing here catches
            // it.
            byte[] byt = Convert.FromBase64String(Value);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, ct, CryptoStreamMode.Write);
            cs.Write(byt, 0, byt.Length);
            cs.FlushFinalBlock();
            cs.Close();
            
            string srtResult = System.Text.Encoding.UTF8.GetString(ms.ToArray());

            return srtResult;
        }//end func DecryptString

        /// <summary>
        /// 对字符串进行加密
        /// </summary>
        /// <param name="Value">要加密的字符串</param>
        /// <param name="Key">密钥字符串对</param>
        /// <returns>加密后的字符串</returns>
        public string EncryptString(string Value, string Key)
        {

            sKey = GetMD5_Str(Key);
            mCSP.Key = Convert.FromBase64String(sKey);
            mCSP.IV = Convert.FromBase64String(b.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(642));
            mCSP.Mode = CipherMode.ECB;
            mCSP.Padding = PaddingMode.PKCS7;
            ICryptoTransform ct = mCSP.CreateEncryptor(mCSP.Key, mCSP.IV);
            byte[] byt = Encoding.UTF8.GetBytes(Value);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, ct, CryptoStreamMode.Write);
            cs.Write(byt, 0, byt.Length);
            cs.FlushFinalBlock();
            cs.Close();

            string strResult = Convert.ToBase64String(ms.ToArray());
            return strResult;
        }//end func EncryptString

        /// <summary>
        /// 对字符串进行解密（使用固定密钥）
        /// </summary>
        /// <param name="Value">要解密的字符串</param>
        /// <returns>解密后的字符串</returns>
        public string DecryptString4One(string Value)
        {
            string s = DecryptString(Value, b.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(670));
           
            return s;
        }

        /// <summary>
        /// 对字符串进行加密（使用固定密钥）
        /// </summary>
        /// <param name="Value">要加密的字符串</param>
        /// <returns>加密后的字符串</returns>
        public string EncryptString4One(string Value)
        {
          
            string s= EncryptString(Value, b.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(700));
            return s;
        }

     

        #region 函数

        /// <summary>
        /// The MD5 digest is 16 bytes; each is formatted with the string from ZZjUuhaX4(730), and
        /// the callers base64-decode the concatenation, so the text must be valid base64 whose
        /// decoded length TripleDES accepts as a key.
        /// </summary>
        private static string GetMD5_Str(string str)
        {
            var md5 = System.Security.Cryptography.MD5.Create();

            var inputBye = System.Text.Encoding.UTF8.GetBytes(str);

            var outputBye = md5.ComputeHash(inputBye);

            var sb = new System.Text.StringBuilder();

            foreach (byte item in outputBye)
            {
                sb.Append(item.ToString(b.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(730)));
            }

            return sb.ToString();
        }

        #endregion
    }//end class Trip3DES
}
