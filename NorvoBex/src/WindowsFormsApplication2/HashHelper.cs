/*
 * Hashes a whole file, read through a read-only stream, with MD5 or SHA-1 and returns the digest
 * as lowercase hex. When File.Exists is false, it returns an empty string instead of throwing.
 */
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace WindowsFormsApplication2
{
   public sealed class  HashHelper
    {
       public static string ComputeMD5(string fileName)
       {
             // Returned unchanged when File.Exists is false, which is also the case for null or
             // malformed paths.
             string hashMD5 = string.Empty;

           if (File.Exists(fileName))
              {
              using (System.IO.FileStream file = new FileStream(fileName,System.IO.FileMode.Open,System.IO.FileAccess.Read))
                     {
                         System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
                          // ComputeHash reads the stream to its end. An existing empty file still
                          // yields a full-length hash, so an empty result only means the file was
                          // not found.
                          byte[] retVal = md5.ComputeHash(file);
                          md5.Clear();

                           StringBuilder sb = new StringBuilder();
                               for (int i = 0; i < retVal.Length; i++)
                            {
                                // Each byte becomes two lowercase hex digits (0x0A gives "0a"), so
                                // the 16-byte MD5 digest makes 32 characters.
                                sb.Append(retVal[i].ToString("x2"));
                              }
                          hashMD5 = sb.ToString();                          
                     }
              }
            
           return hashMD5;
       }

       public static string ComputeSHA1(string fileName)
       {
           string hashSHA1 = string.Empty;

          
           if (File.Exists(fileName))
               {
                 using (System.IO.FileStream file = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                                    SHA1 sha = System.Security.Cryptography.SHA1.Create();
                                    byte[] retVal = sha.ComputeHash(file);
                                     sha.Clear();

                                    StringBuilder sb = new StringBuilder();
                                     for (int i = 0; i < retVal.Length; i++)
                                     {
                                       // The SHA-1 digest is 20 bytes, so the same formatting
                                       // gives 40 characters.
                                       sb.Append(retVal[i].ToString("x2"));
                                 }
                                 hashSHA1 = sb.ToString();
                    }
              }

           return hashSHA1;
       }
    }
}
