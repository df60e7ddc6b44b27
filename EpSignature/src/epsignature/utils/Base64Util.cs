using System;

namespace EpSignature.epsignature.utils
{
    /// <summary>
    /// Base64 text of bytes and back (018's CA providers call Base64Util.encode / Base64Util.decode).
    /// </summary>
    public static class Base64Util
    {
        public static string encode(byte[] data)
        {
            return Convert.ToBase64String(data);
        }

        public static byte[] decode(string data)
        {
            return Convert.FromBase64String(data);
        }
    }
}
