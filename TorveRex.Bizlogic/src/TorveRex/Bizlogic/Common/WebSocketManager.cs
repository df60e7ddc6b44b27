/*
 * Keeps one process-wide WebSocket client for a fixed local address and offers connect, send,
 * receive and close on it. GetInstance creates the object under a lock, and the socket starts
 * unconnected. SendMessageAsync connects on demand through StartAsync, which replaces any socket
 * that is not open. ReceiveMessageAsync and CloseAsync act on whatever socket is current and never
 * connect. All logging goes to the console.
 */
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace TorveRex.Bizlogic.Common
{
    public class WebSocketManager
    {
        private static WebSocketManager _instance; // 声明为静态字段
        private ClientWebSocket _webSocket;
        private const string ServerUrl = "ws://localhost:12345"; // 确保与服务器的 URL 一致
        private static readonly object LockObj = new object(); // 线程安全的锁对象
        /// <summary>
        /// Lets only one StartAsync run at a time, so two callers can't both replace and connect
        /// the socket.
        /// </summary>
        private readonly SemaphoreSlim _connectLock = new SemaphoreSlim(1, 1); // 连接用的异步锁

        private readonly Uri _serverUri = new Uri("ws://localhost:12345"); // 服务器 URL

        //# 私有构造函数，防止外部实例化
        private WebSocketManager()
        {
            // Only constructed, not connected: its state stays None until StartAsync swaps in a
            // connected socket.
            _webSocket = new ClientWebSocket(); // 初始化 WebSocket 客户端
        }

        public static WebSocketManager GetInstance()
        {

            lock (LockObj) // 确保线程安全
            {
                if (_instance == null)
                {
                    _instance = new WebSocketManager(); // 创建实例
                }
                return _instance; // 返回单例实例
            }


        }

        public async Task StartAsync()
        {
            // 确保客户端已连接到服务器
            await _connectLock.WaitAsync();
            try
            {
                // A ClientWebSocket can connect only once, so any socket that is not Open,
                // including a closed or failed one, is discarded and a fresh one connected.
                if (_webSocket == null || _webSocket.State != WebSocketState.Open)
                {
                    _webSocket = new ClientWebSocket(); // 重新初始化 WebSocket 客户端
                    // A failed connect throws out of StartAsync after the finally releases the
                    // lock, so the error reaches whoever awaits it.
                    await _webSocket.ConnectAsync(_serverUri, CancellationToken.None);
                    Console.WriteLine("Connected to WebSocket server.");
                }
            }
            finally
            {
                _connectLock.Release();
            }
        }

        // 添加一个发送消息的方法
        public async Task SendMessageAsync(object message)
        {
            // 确保连接已建立
            if (_webSocket == null || _webSocket.State != WebSocketState.Open)
            {
                Console.WriteLine("WebSocket未连接，尝试重新连接...");
                await StartAsync(); // 尝试重新连接
            }

            // 检查连接状态
            if (_webSocket == null || _webSocket.State != WebSocketState.Open)
            {
                // Reached when the socket is still not open after StartAsync; the message is
                // dropped without an exception.
                Console.WriteLine("无法发送消息，WebSocket连接不可用。");
                return; // 如果连接无效，停止发送
            }

            // 将对象序列化为JSON字符串
           
            string messageJson = JsonConvert.SerializeObject(message);
            // The whole JSON text goes out as one UTF-8 text message with endOfMessage set.
            var bytesToSend = new ArraySegment<byte>(Encoding.UTF8.GetBytes(messageJson));

            try
            {
                await _webSocket.SendAsync(bytesToSend, WebSocketMessageType.Text, true, CancellationToken.None);
                Console.WriteLine("Message sent.");
            }
            catch (Exception ex)
            {
                // Send errors are written to the console and swallowed, so the returned task still
                // completes normally.
                Console.WriteLine("发送消息时出错: " + ex.Message);
            }
        }


        /// <summary>
        /// Reads one complete message, joining all its frames before decoding; returns null when
        /// the server closes the connection.
        /// </summary>
        public async Task<string> ReceiveMessageAsync()
        {
            // A 3000-byte message needs at least three reads into this 1024-byte buffer. Decoding
            // only after all parts are joined keeps multi-byte UTF-8 characters that were split
            // between reads intact.
            var buffer = new byte[1024];
            using (var stream = new MemoryStream())
            {
                WebSocketReceiveResult result;
                do
                {
                    // No connect happens here, so the socket must already be open through
                    // StartAsync or a previous send.
                    result = await _webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        return null;
                    }
                    stream.Write(buffer, 0, result.Count);
                } while (!result.EndOfMessage);

                var receivedMessage = Encoding.UTF8.GetString(stream.ToArray());
                Console.WriteLine("Message received: " + receivedMessage);

                return receivedMessage; // 返回接收到的消息
            }
        }

        // 关闭 WebSocket 连接
        public async Task CloseAsync()
        {
            // Does nothing unless the socket is Open. After closing, the next SendMessageAsync
            // reconnects with a new socket.
            if (_webSocket != null && _webSocket.State == WebSocketState.Open)
            {
                await _webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Closing", CancellationToken.None);
                Console.WriteLine("WebSocket connection closed.");
            }
        }

  
    }
}
