using System;
using System.Text;
using AlvorioServiceSecurity.Util;

namespace AlvorioServiceSecurity.Auth
{
    /// <summary>
    /// Makes the time-limited token that the maker's services take: the expiry (Unix seconds) signed
    /// with the application's Mac.
    /// </summary>
    public class TokenAuth
    {
        public static string CreateToken(Mac mac, long expires = 300)
        {
            ulong expiry = (ulong)((DateTime.UtcNow.Ticks - new DateTime(1970, 1, 1).Ticks) / 10000000 + expires);
            return mac.SignWithData(Encoding.UTF8.GetBytes(expiry.ToString()));
        }
    }
}
