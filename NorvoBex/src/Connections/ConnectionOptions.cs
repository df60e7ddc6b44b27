/*
 * Holds the host, port and pool size used to open connections, with two factory methods, a copy
 * constructor and a fallback of 50 for the pool size.
 */
namespace Connections
{
    class ConnectionOptions
    {
        internal string Host;

        internal int Port;

        /// <summary>
        /// Starts at 50 on every construction path, including Create without a poolSize argument.
        /// </summary>
        internal int PoolSize = 50;
        public override string ToString()
        {
            return "IP:" + Host + ",Port:" + Port + ",PoolSize:" + PoolSize;
        }
        public void SetHost(string value)
        {
            Host = value;
        }
        public void SetPort(int value)
        {
            Port = value;
        }
        /// <summary>
        /// Writes PoolSize; GetTimeout reads the same field.
        /// </summary>
        public void SetTimeout(int value)
        {
            PoolSize = value;
        }
        public int GetTimeout()
        {
            // Zero or negative values give 50, so SetTimeout(0) then GetTimeout() returns 50 while
            // ToString still prints PoolSize:0.
            if (PoolSize <= 0)
            {
                return 50;
            }
            return PoolSize;
        }
        public static ConnectionOptions Create(string host, int port)
        {
            return new ConnectionOptions
            {
                Host = host,
                Port = port
            };
        }
        public static ConnectionOptions Create(string host, int port, int poolSize)
        {
            return new ConnectionOptions
            {
                Host = host,
                Port = port,
                PoolSize = poolSize
            };
        }
        internal ConnectionOptions(ConnectionOptions other)
        {
            PoolSize = 50;
            Host = other.Host;
            Port = other.Port;
            PoolSize = other.PoolSize;
        }
        internal ConnectionOptions()
        {
            PoolSize = 50;
        }
    }
}
