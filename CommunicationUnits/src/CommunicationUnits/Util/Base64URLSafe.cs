/*
 * Produces URL-safe Base64 by encoding normally, then replacing '+' with '-' and '/' with '_'. '='
 * padding is kept. The string overload encodes the text as UTF-8 first.
 */
using System;
using System.Text;

namespace CommunicationUnits.Util
{
    public class Base64URLSafe
    {
        /// <summary>
        /// Base64URLSafeEncode
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string Encode(string text)
        {
            // Null and empty input both give an empty string instead of throwing.
            return string.IsNullOrEmpty(text) ? "" : Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).Replace('+', '-').Replace('/', '_');
        }

        public static string ToBase64URLSafe(string str)
        {
            return Encode(str);
        }

        /// <summary>
        /// Base64URLSafeEncode
        /// </summary>
        /// <param name="bs"></param>
        /// <returns></returns>
        public static string Encode(byte[] bs)
        {
            return bs == null || bs.Length == 0 ? "" : Convert.ToBase64String(bs).Replace('+', '-').Replace('/', '_');
        }
    }
}
