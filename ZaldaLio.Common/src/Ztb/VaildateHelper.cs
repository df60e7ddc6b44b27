/*
 * Derives a repeatable identifier string from two input strings and a fixed software name by
 * hashing them twice with SHA-1.
 */
using System;
using System.Text;
using System.Xml.XPath;
using System.Security.Cryptography;

namespace ZaldaLio.Common.Ztb
{
    /// <summary>
    /// 帮助类
    /// </summary>
    public class VaildateHelper
    {
        /// <summary>
        /// Public and writable; changing it changes every identifier computed afterwards.
        /// </summary>
        public static string SOFTNAME = "sparkGL-HN-30";

        /// <summary>
        /// 计算招标文件GUID
        /// </summary>
        /// <param name="BiaoDuanNo">标段编号</param>
        /// <param name="ZBFileDigitalSignal">数字签名</param>
        /// <returns></returns>
        public static string GetZBFileZBGuid(string BiaoDuanNo, string ZBFileDigitalSignal)
        {
            SHA1 _crypt = SHA1.Create();
            // Hashes signal|number|SOFTNAME|GUID as Encoding.Default bytes, so non-ASCII input can
            // hash differently under other default code pages.
            byte[] bytevar = _crypt.ComputeHash(Encoding.Default.GetBytes(ZBFileDigitalSignal + "|" + BiaoDuanNo + "|" + SOFTNAME + "|GUID"));
            // Hashes the 20-byte result again; BitConverter then gives 59 characters of uppercase
            // hex pairs joined by hyphens.
            return BitConverter.ToString(_crypt.ComputeHash(bytevar));
        }
    }

}
