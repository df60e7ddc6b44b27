/*
 * Computes a request signature from a parameter map and a secret. The parameters are sorted by key
 * in ordinal order and joined as key=value pairs, and the secret is appended. That text is hashed
 * with SM3 and written out as lowercase hex. GetSign drives these steps, while
 * convertTreeMap2String is also public for building the joined string on its own.
 */
using System.Collections.Generic;
using System.Linq;

namespace MessageObject.Helpers
{
    public class FenlaRexHelper
    {
        public static string GetSign(Dictionary<string, string> paramsMap, string AppSecret)
        {
            //1.安装字母顺序排序注意大小写
            string param = convertTreeMap2String(paramsMap,"&");
            // With {b:2, a:1} and secret s, the hashed text is "a=1&b=2&AppSecret=s"; an empty map
            // gives "&AppSecret=s".
            param = param + "&AppSecret=" + AppSecret;
            //2.将字符串转为二进制，然后用SM3算法按二进制进行摘要
            byte[] sm3bytes = SM3(System.Text.Encoding.UTF8.GetBytes(param));
            //3.将摘要的二进制流输入转化为十六进制字符串
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (byte item in sm3bytes)
            {
                sb.Append(byteToString(item));
            }
            return sb.ToString();  //得到sm3摘要的最终结果
        }

        /// <summary>
        /// 排序
        /// </summary>
        public static string convertTreeMap2String(Dictionary<string, string> treemap, string linkStr)
        {
            string retStr = "";
            foreach (KeyValuePair<string, string> kv in SortDictionaryByKey(treemap))
            {
                string key = kv.Key;
                string value = kv.Value;
                // The separator goes only between pairs, so the result never starts or ends with
                // linkStr.
                if (retStr != "")
                {
                    retStr = retStr + linkStr + key + "=" + value;
                }
                else
                {
                    retStr = retStr + key + "=" + value;
                }
            }
            return retStr;
        }

        #region MyRegion

        static byte[] SM3(byte[] b)
        {
            ZaldaLio.Common.GMCryptoUti.SM3Digest sd = new ZaldaLio.Common.GMCryptoUti.SM3Digest();
            sd.BlockUpdate(b, 0, b.Length);
            // The output buffer is sized by the digest before DoFinal fills it.
            byte[] sm3Bytes = new byte[sd.GetDigestSize()];
            sd.DoFinal(sm3Bytes, 0);
            return sm3Bytes;
        }

        //从byte类型转化为十六进制二级制字符串类型
        static string byteToString(byte b)
        {
            char[] data = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f' };
            // >> binds tighter than &, so this takes the high nibble and then the low nibble: 0xA7
            // becomes "a7" and 0x05 becomes "05", giving two characters per byte.
            return new string(new char[]{data[b >> 4 & 15],data[b & 15]});
        }

        /// <summary>
        /// 根据键升序排序
        /// </summary>
        private static Dictionary<string, string> SortDictionaryByKey(Dictionary<string, string> m)
        {
            Dictionary<string, string> new_map = new Dictionary<string, string>();
            var key_array = m.Keys.ToArray();
            // CompareOrdinal sorts by character code, so uppercase keys come first: "Z" precedes
            // "a".
            System.Array.Sort(key_array, string.CompareOrdinal);

            for (var i = 0; i < key_array.Length; i++)
            {
                var key = key_array[i];
                var value = m[key];
                new_map.Add(key, value);
            }
            return new_map;
        }

        #endregion
    }
}
