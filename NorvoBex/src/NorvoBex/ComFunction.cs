using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using log4net;
using Org.BouncyCastle.Crypto.Digests;

namespace NorvoBex
{
    /// <summary>
    /// The helpers that CABase, the drivers and the bid-file code share: logging, hashes and the
    /// machine's details. The first commit calls this class everywhere but holds no copy of it;
    /// it is written here from its callers, with only the members they use (partial, so that the
    /// rest can be added beside it). Hashes are upper-case hex, as the maker's other hash helpers
    /// (022's Crypt.HashFile) give them.
    /// </summary>
    public static partial class ComFunction
    {
        private static readonly ILog log = LogManager.GetLogger("NorvoBex");

        /// <summary>Logs at Info level.</summary>
        public static void ShowLog(string info)
        {
            ShowLog(CABase.LogLevel.Info, info);
        }

        public static void ShowLog(CABase.LogLevel loglevel, string info)
        {
            switch (loglevel)
            {
                case CABase.LogLevel.Error:
                    log.Error(info);
                    break;
                case CABase.LogLevel.Warn:
                    log.Warn(info);
                    break;
                case CABase.LogLevel.Debug:
                    log.Debug(info);
                    break;
                default:
                    log.Info(info);
                    break;
            }
        }

        /// <summary>Milliseconds since 1970-01-01 UTC, the timestamp the maker's services take.</summary>
        public static long GetUTCTime()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        public static byte[] HashStringRtnByte(byte[] data, AlvorioCAType.EpCreateTBFileHashMode mode)
        {
            switch (mode)
            {
                case AlvorioCAType.EpCreateTBFileHashMode.MD5:
                    using (MD5 md5 = MD5.Create())
                    {
                        return md5.ComputeHash(data);
                    }
                case AlvorioCAType.EpCreateTBFileHashMode.SM3:
                case AlvorioCAType.EpCreateTBFileHashMode.BCSM3:
                    SM3Digest sm3 = new SM3Digest();
                    sm3.BlockUpdate(data, 0, data.Length);
                    byte[] result = new byte[sm3.GetDigestSize()];
                    sm3.DoFinal(result, 0);
                    return result;
                case AlvorioCAType.EpCreateTBFileHashMode.SHA256:
                    using (SHA256 sha256 = SHA256.Create())
                    {
                        return sha256.ComputeHash(data);
                    }
                default:
                    using (SHA1 sha1 = SHA1.Create())
                    {
                        return sha1.ComputeHash(data);
                    }
            }
        }

        public static string HashString(byte[] data, AlvorioCAType.EpCreateTBFileHashMode mode)
        {
            return ToHex(HashStringRtnByte(data, mode));
        }

        public static string HashString(string data, Encoding encoding, AlvorioCAType.EpCreateTBFileHashMode mode)
        {
            return HashString(encoding.GetBytes(data), mode);
        }

        /// <summary>SHA-1 of the text in the machine's default code page (the older form).</summary>
        public static string HashString(string data)
        {
            return HashString(data, Encoding.Default, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
        }

        /// <summary>SHA-1 of the UTF-8 text (the newer form of HashString).</summary>
        public static string HashStringNew(string data)
        {
            return HashString(data, Encoding.UTF8, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
        }

        /// <summary>Hash of what is left to read in a stream; the stream is left open.</summary>
        public static string Hash(Stream stream, AlvorioCAType.EpCreateTBFileHashMode mode)
        {
            if (mode == AlvorioCAType.EpCreateTBFileHashMode.SHA1 || mode == AlvorioCAType.EpCreateTBFileHashMode.MD5)
            {
                using (HashAlgorithm algorithm = mode == AlvorioCAType.EpCreateTBFileHashMode.MD5 ? (HashAlgorithm)MD5.Create() : SHA1.Create())
                {
                    return ToHex(algorithm.ComputeHash(stream));
                }
            }
            using (MemoryStream copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return HashString(copy.ToArray(), mode);
            }
        }

        /// <summary>Hash of a file's bytes; "" when the file is not there.</summary>
        public static string HashFile(string strFileName, AlvorioCAType.EpCreateTBFileHashMode mode)
        {
            if (!File.Exists(strFileName))
            {
                return "";
            }
            if (mode == AlvorioCAType.EpCreateTBFileHashMode.SHA1 || mode == AlvorioCAType.EpCreateTBFileHashMode.MD5)
            {
                using (HashAlgorithm algorithm = mode == AlvorioCAType.EpCreateTBFileHashMode.MD5 ? (HashAlgorithm)MD5.Create() : SHA1.Create())
                using (FileStream stream = new FileStream(strFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    return ToHex(algorithm.ComputeHash(stream));
                }
            }
            return HashString(File.ReadAllBytes(strFileName), mode);
        }

        public static string GetSHA1Hash(string strFileName)
        {
            return HashFile(strFileName, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
        }

        public static string GetMD5(string data)
        {
            return HashString(data, Encoding.UTF8, AlvorioCAType.EpCreateTBFileHashMode.MD5);
        }

        public static string GetHostName()
        {
            return Dns.GetHostName();
        }

        private static string ToHex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "");
        }
    }
}
