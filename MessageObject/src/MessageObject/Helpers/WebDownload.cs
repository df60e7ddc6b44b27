/*
 * Downloads a URL to a local file. DownLoad fetches the response and, unless its content type
 * starts with a fixed prefix, hands it to DownLoadStream. DownLoadStream copies the body to disk
 * in 1 KB chunks under an eight-second limit. Failures yield false rather than an exception.
 */
using System;
using System.IO;
using System.Net;

namespace MessageObject.Helpers
{
    /// <summary>
    /// WebDownload 下载文件
    /// </summary>
    public class WebDownload
    {
        /// <summary>
        /// 下载文件
        /// </summary>
        public static bool DownLoad(string Url, string FileName)
        {
            var downloaded = false;
            WebResponse webResponse = null;
            try
            {
                webResponse = ((HttpWebRequest)WebRequest.Create(Url)).GetResponse();
                webResponse.GetResponseStream();
                // A response whose lowercased content type starts with the prefix is not saved,
                // and false is returned.
                if (!webResponse.ContentType.ToLower().StartsWith(lR2KGa6nQfEUU6ykRa.StringDecoder.ikhQPQs4TM(10168)))
                {
                    return DownLoadStream(webResponse, FileName);
                }

                return downloaded;
            }
            catch (Exception e) {
            
                return false;
            }
        }
        /// <summary>
        /// 下载文件
        /// </summary>
        private static bool DownLoadStream(WebResponse webResponse, string fileName)
        {
            var start = DateTime.Now;
            var completed = true;
            var buffer = new byte[1024];
            // An existing file is replaced; File.Create errors are not caught here and reach
            // DownLoad's catch, which returns false.
            if (File.Exists(fileName))
                File.Delete(fileName);
            var fileStream = File.Create(fileName);
            var responseStream = webResponse.GetResponseStream();
            try
            {
                int count;
                do
                {
                    count = responseStream.Read(buffer, 0, buffer.Length);
                    if (count > 0)
                    {
                        fileStream.Write(buffer, 0, count);
                    }
                    // This check runs after every read, including the final zero-length one, so a
                    // transfer that ends at 8.01 seconds still returns false and leaves the
                    // partial file on disk.
                    double elapsedSeconds =Math.Round((DateTime.Now - start).TotalSeconds, 2);//下载时间超过8秒直接返回
                    if (elapsedSeconds>8)
                    {
                        return false;
                    }
                } while (count > 0); 
            }
            catch
            {
                completed = false;
            }
            finally
            {
                fileStream.Close();
                responseStream.Close();
            }
            return completed;
        }
    }
}
