/*
 * Network side of the update check: a plain GET that reports failure through an out string, a
 * ping-based reachability test, and GetUpdateList, which sends the current version encrypted by
 * Crypt in the query, deserializes the returned XML via Serialize and keeps only newer entries.
 * Errors are logged through Log2 or turned into empty or null results instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;

namespace RalreMex.Update.Bizlogic
{
    public class Http
    {
        /// <summary>
        /// get方式请求数据
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public string Get(string url, out string Exception)
        {
            // Cleared first so callers can tell success from failure; any exception, including a
            // bad URL or an HTTP error status, returns "" with Exception set.
            Exception = "";
            try
            {
                var request = WebRequest.Create(url);
                var response = request.GetResponse();
                var stream = response.GetResponseStream();
                using (var sr = new StreamReader(stream, Encoding.UTF8))
                {
                    return sr.ReadToEnd();
                }
            }
            catch
            {
                Exception = b.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(428);
                return "";
            }
        }

        /// <summary>
        /// 检查网络
        /// </summary>
        /// <returns></returns>
        public bool CheckNetWork()
        {
            try
            {
                Ping ping=new Ping();
                PingReply reply= ping.Send(b.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(446));
                // Any status other than Success, such as a timeout, counts as no network.
                if (reply.Status != IPStatus.Success)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch(Exception ex)
            {
                Log2.InsertLog(ex.ToString());
                return false;
            }
        }

        public List<CompleteInfo> GetUpdateList()
        {
            string md5 = Crypt.Encrypt(Crypt.MD5(UpConfig.Instance.CurrentVersion));
            string curversion = Crypt.Encrypt(UpConfig.Instance.CurrentVersion);
            string url = UpConfig.Instance.UpdateListUrl;
            // UpdateListUrl is used as a format string: its {0} and {1} placeholders receive the
            // encrypted version and the encrypted hash of it, both already URL-encoded.
            url = string.Format(url, curversion, md5);
            string ex = "";
            try
            {
                // The error text in ex is not checked; a failed download yields "", which the
                // deserializer rejects, so the catch logs and returns null. ToList runs the filter
                // inside the try, so a bad Version is caught too; with current 1.2.0 and entries
                // 1.1.0, 1.3.0, 1.2.5 the result is 1.3.0 then 1.2.5.
                string listXml = Get(url, out ex);
                //反序列化xml
                List<CompleteInfo> updates = new Serialize().DeserializeXmlString<List<CompleteInfo>>(listXml);
                //只保留版本比本地版本高的行
                return updates.Where(a => new Version(a.Version) > new Version(UpConfig.Instance.CurrentVersion)).OrderByDescending(a => new Version(a.Version)).ToList();
            }
            catch (Exception ex1)
            {
                Log2.InsertLog(b.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(480) + ex1.Message + Environment.NewLine + ex1.StackTrace);
                return null;
            }
        }
    }
}
