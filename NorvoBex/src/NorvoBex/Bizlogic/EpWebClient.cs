/*
 * Extends WebClient so that each request it builds uses one timeout in milliseconds, both for
 * waiting on the response and for each stream read or write.
 */
using System;
using System.Net;

namespace NorvoBex.Bizlogic
{
    /// <summary>
    /// EpWebClient
    /// </summary>
    public class EpWebClient : System.Net.WebClient
    {
        private int mTimeout = 0;
        public int Timeout
        {
            get
            {
                return mTimeout;
            }
            set
            {
                mTimeout = value;
            }
        }
        public EpWebClient(int timeout)
        {
            Timeout = timeout;
        }

        protected override System.Net.WebRequest GetWebRequest(Uri address)
        {
            // The cast requires an HTTP or HTTPS address, because other schemes make the base
            // class return a different WebRequest type.
            HttpWebRequest request = (HttpWebRequest)base.GetWebRequest(address);
            request.Timeout = this.Timeout;
            request.ReadWriteTimeout = this.Timeout;
            return request;
        }
    }
}
