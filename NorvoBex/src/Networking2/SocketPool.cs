/*
 * Shares one static pool of TCP sockets across all callers, guarded by syncRoot. Acquire hands out
 * an idle socket, opens a new one while openCount is below maxSize, or waits when the limit is
 * hit; Release queues a socket and wakes waiters, or closes it once the count is over the limit.
 * openCount covers sockets that are idle and in use alike.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Collections;
using CaErrors;

namespace Networking2
{
    class SocketPool
    {
        /// <summary>
        /// Created on the first Acquire and wrapped by Queue.Synchronized.
        /// </summary>
        internal static Queue IdleSockets = null;

        private static int openCount = 0;

        private static int maxSize = 50;

        private static Object syncRoot = new object();

        /// <summary>
        /// Drops queued sockets without closing them and uncounts them; sockets still in use stay
        /// counted and can be given back to the emptied queue.
        /// </summary>
        public static void Clear()
        {
            lock (syncRoot)
            {
                if (IdleSockets != null)
                {
                    openCount -= IdleSockets.Count;
                    IdleSockets.Clear();
                }
            }
        }
        internal static void SetMaxSize(int size)
        {
            maxSize = size;
        }
        internal static Socket CreateConnection(string host, int port)
        {
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.NoDelay = true;
            // Linger enabled with zero seconds makes Close drop unsent data and reset the
            // connection instead of shutting it down gracefully.
            LingerOption lingerState = new LingerOption(enable: true, 0);
            socket.LingerState = lingerState;
            socket.SendTimeout = 5000;
            socket.ReceiveTimeout = 5000;
            try
            {
                socket.Connect(host, port);
                // Counted only after a successful connect, so a failed attempt leaves openCount
                // unchanged.
                openCount++;
            }
            catch (Exception ex)
            {
                throw new CodedException("Connect(" + ex.Message + ") error, IP:" + host + ",Port:" + port);
            }
            return socket;
        }
        internal static Socket Acquire(string host, int port)
        {
            lock (syncRoot)
            {
                if (IdleSockets == null)
                {
                    IdleSockets = Queue.Synchronized(new Queue());
                    openCount = 0;
                }
                Socket result = null;
                // Example: with maxSize 50, openCount 50 and no idle sockets the caller waits;
                // once woken, the method returns null rather than retrying.
                if (openCount >= maxSize && IdleSockets.Count == 0)
                {
                    Monitor.Wait(syncRoot);
                }
                else if (IdleSockets.Count > 0)
                {
                    try
                    {
                        result = (Socket)IdleSockets.Dequeue();
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    result = CreateConnection(host, port);
                }
                return result;
            }
        }
        internal static void Release(Socket socket)
        {
            lock (syncRoot)
            {
                // With maxSize 50 and openCount 50 the socket is queued; openCount rises above
                // maxSize when SetMaxSize lowers the limit or CreateConnection runs outside
                // Acquire, and then released sockets are closed instead.
                if (openCount <= maxSize)
                {
                    IdleSockets.Enqueue(socket);
                    Monitor.PulseAll(syncRoot);
                }
                else
                {
                    CloseSocket(socket);
                }
            }
        }
        internal static void CloseSocket(Socket socket)
        {
            try
            {
                // Decrements before Close, so the count drops even if Close throws; PulseAll needs
                // syncRoot held, as it is when Release calls this.
                openCount--;
                socket.Close();
                Monitor.PulseAll(syncRoot);
            }
            catch (Exception)
            {
            }
        }
    }
}
