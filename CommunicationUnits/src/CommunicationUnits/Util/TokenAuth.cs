/*
 * Creates and checks time-limited tokens. CreateToken signs an expiry time in Unix seconds through
 * Mac. Check splits a key@sign@data token, re-signs the data with the given secret and compares
 * the decoded expiry with the current time.
 */
using System;
using System.Text;

namespace CommunicationUnits.Util
{
    /// <summary>
    /// token生成器
    /// </summary>
    public class TokenAuth
    {
        /// <summary>
        /// 创建token
        /// </summary>
        /// <param name="mac">秘钥对象</param>
        /// <param name="expires">过期时间秒</param>
        /// <returns></returns>
        public static String CreateToken(Mac mac, long expires = 300)
        {
            // Ticks since 1970 divided by 10,000,000 ticks per second gives Unix seconds, then
            // expires is added. For example, 1,000,000,000 seconds now with the default 300 gives
            // 1,000,000,300, which is signed as its decimal text.
            ulong n = (ulong)((DateTime.Now.ToUniversalTime().Ticks - new DateTime(1970, 1, 1).Ticks) / 10000000 + expires);
            return mac.SignWithData(Encoding.UTF8.GetBytes(n.ToString()));
        }

        /// <summary>
        /// 检查是否过期
        /// </summary>
        /// <param name="Token"></param>
        /// <param name="AppSecret"></param>
        /// <returns></returns>
        public static bool Check(string Token, string AppSecret)
        {
            /*
             * 1.token切割
             * 2.验证
             * 3.判断是否过期(通过解析Data得到时间，在与当前时间进行比较)
             */
            string[] s = Token.Split('@');
            // Any token without exactly two '@' separators is rejected before any signing work.
            if (s.Length != 3)
            {//切割判断
                return false;
            }
            string AccessKey = s[0];
            if (string.IsNullOrEmpty(AccessKey) || string.IsNullOrEmpty(AppSecret))
            {
                return false;
            }
            string EncodedSign = s[1];
            string EncodedData = s[2];
            Mac mac = new Mac(AccessKey, Encoding.UTF8.GetBytes(AppSecret));
            // The data part is signed while still encoded, so both signatures cover the same text
            // that was sent.
            string newSign = mac._sign(Encoding.UTF8.GetBytes(EncodedData));
            if (EncodedSign != newSign)
            {//验证签名
                return false;
            }

            ulong expired = 0;
            try
            {
                // Restores the standard Base64 alphabet before decoding. Malformed Base64 or
                // non-numeric text falls into the catch and yields false.
                string sdata = Encoding.UTF8.GetString(Convert.FromBase64String(EncodedData.Replace('-', '+').Replace('_', '/')));
                expired = Convert.ToUInt64(sdata);
            }
            catch
            {
                return false;
            }
            //判断是否过期
            return (uint)((DateTime.Now.ToUniversalTime().Ticks - 621355968000000000) / 10000000) <= expired;
        }
    }
}
