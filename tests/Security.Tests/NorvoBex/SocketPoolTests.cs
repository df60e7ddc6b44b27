using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Security.Tests.ZaldaLioCommon;
using Xunit;

namespace Security.Tests.NorvoBex
{
    /// <summary>
    /// The signing agent's socket pools (018's Networking2.SocketPool and its renamed copy
    /// ConnectionPool.SocketPool, both internal), against a listener on 127.0.0.1.
    /// </summary>
    public class SocketPoolTests
    {
        private static readonly Assembly NorvoBex = typeof(global::NorvoBex.CABase).Assembly;

        private static object Call(string type, string method, params object[] args)
        {
            MethodInfo m = NorvoBex.GetType(type, true).GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                return m.Invoke(null, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Acquire opens a connection to the server; a socket given back with Release is handed out
        /// again instead of a new connection.
        /// </summary>
        [Fact]
        public void A_released_socket_is_handed_out_again()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                Call("Networking2.SocketPool", "Clear");
                var first = (Socket)Call("Networking2.SocketPool", "Acquire", "127.0.0.1", port);
                Assert.True(first.Connected);
                Assert.Equal(port, ((IPEndPoint)first.RemoteEndPoint).Port);
                Call("Networking2.SocketPool", "Release", first);
                var second = (Socket)Call("Networking2.SocketPool", "Acquire", "127.0.0.1", port);
                Assert.Same(first, second);
                Call("Networking2.SocketPool", "CloseSocket", second);
            }
            finally
            {
                Call("Networking2.SocketPool", "Clear");
                listener.Stop();
            }
        }

        /// <summary>
        /// A connection that is checked out while the NetSign agent's pool is cleared can still be
        /// given back, and is then handed out again.
        /// </summary>
        [Fact]
        public void A_socket_checked_out_across_a_clear_can_be_given_back()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                const string pool = "Brivetor.NetSign.Agent.ConnectionPool";
                var first = (Socket)Call(pool, "getConnection", "127.0.0.1", port);
                Call(pool, "clear");
                Call(pool, "close", first);
                Assert.Same(first, Call(pool, "getConnection", "127.0.0.1", port));
                Call(pool, "forceClose", first);
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// A connection that can't be made is reported as the agent's coded exception, which names
        /// the host and the port.
        /// </summary>
        [Fact]
        public void A_refused_connection_throws_the_coded_exception_naming_the_address()
        {
            int port = TestSupport.FreePort();
            Exception e = Assert.ThrowsAny<Exception>(() => Call("ConnectionPool.SocketPool", "CreateConnection", "127.0.0.1", port));
            Assert.Equal("CaErrors.CodedException", e.GetType().FullName);
            Assert.Contains("127.0.0.1", e.Message);
            Assert.Contains(port.ToString(), e.Message);
        }
    }
}
