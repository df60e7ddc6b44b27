/*
 * Creates time-limited tokens by signing an expiry in Unix seconds with Mac, and checks tokens of
 * the form AppID@signature@encodedEndTime against an app secret.
 */
using System;
using System.Text;

namespace MessageObject.Util
{
    public class TokenAuth
    {
        //创建生成Token的方法
        public static string CreateToken(Mac mac, long expires = 300)
        {
            DateTime time = DateTime.Now;
            time = time.ToUniversalTime();
            // Unix seconds are the UTC ticks minus the epoch ticks, divided by 10^7. At 1000
            // seconds with the default expires of 300, the signed text is "1300".
            long Ticks = time.Ticks;
            //获取1970年的时间戳Ticks
            long defaultTicks = 621355968000000000;
            //获取当前时间的时间戳与1970年偏移多少秒数
            ulong life = (ulong)((Ticks - defaultTicks) / 10000000 + expires);//300表示5分钟
            byte[] data = Encoding.UTF8.GetBytes(life.ToString());
            string razhask = mac.SignWithData(data);
            return razhask;
        }

        //核验TOKEN是否合法
        public static bool Check(string Token, string AppSecret)
        {
            // The token needs exactly three '@'-separated parts, so "a@b" fails. A null Token
            // throws from Split instead of returning false.
            string[] tokenarr = Token.Split('@');
            if (tokenarr.Length != 3)
            {
                return false;
            }
            string AppID = tokenarr[0];
            if (string.IsNullOrEmpty(AppID) || string.IsNullOrEmpty(AppSecret))
            {
                return false;
            }
            string SignData = tokenarr[1];
            string EndTime = tokenarr[2];
            var akey = new Mac(AppID, Encoding.UTF8.GetBytes(AppSecret));
            // The signature is recomputed over the encoded EndTime text and compared by exact
            // string equality. This happens before decoding, so a tampered end time fails here.
            if (SignData != akey._sign(Encoding.UTF8.GetBytes(EndTime)))
            {
                return false;
            }
            ulong EndSecond = 0;
            try
            {
                // The URL-safe alphabet is reversed before decoding, so "MTMwMA==" decodes to
                // "1300". Text that is not valid Base64 or not an unsigned number returns false.
                EndSecond = Convert.ToUInt64(Encoding.UTF8.GetString(Convert.FromBase64String(EndTime.Replace('-', '+').Replace('_', '/'))));
            }
            catch
            {
                return false;
            }
            DateTime time = DateTime.Now;
            time = time.ToUniversalTime();
            long Ticks = time.Ticks;
            //获取1970年的时间戳Ticks
            long defaultTicks = 621355968000000000;
            //获取当前时间的时间戳与1970年偏移多少秒数
            ulong TokenSecond = (ulong)((Ticks - defaultTicks) / 10000000);
            // The expiry is inclusive: with end 1300, a check at second 1300 passes and one at
            // 1301 fails.
            return TokenSecond <= EndSecond;
        }
    }
}
