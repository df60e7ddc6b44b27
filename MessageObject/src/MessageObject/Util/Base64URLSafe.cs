/*
 * Produces URL-safe Base64 by replacing '+' with '-' and '/' with '_' and keeping '=' padding.
 * Null or empty input gives "". For example, bytes FB FF become "+/8=" and then "-_8=".
 */
using System;
using System.Text;

namespace MessageObject.Util
{
    public class Base64URLSafe
    {
        public static string Encode(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return "";
            }
            else
            {
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).Replace('+', '-').Replace('/', '_');
            }
        }

        public static string ToBase64URLSafe(string str) {
            return Encode(str);
        }

        public static string Encode(byte[] bs)
        {
            if (bs == null || bs.Length == 0)
            {
                return "";
            }
            else
            {
                return Convert.ToBase64String(bs).Replace('+', '-').Replace('/', '_');
            }
        }

    }
}
