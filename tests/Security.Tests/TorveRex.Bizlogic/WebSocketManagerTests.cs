using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using TorveRex.Bizlogic.Common;
using Xunit;

namespace Security.Tests.TorveRexBizlogicPart
{
    public class WebSocketManagerTests
    {
        /// <summary>
        /// A stand-in for the local sign page's socket on the port the client names (localhost:12345):
        /// the WebSocket handshake, one text message answered with its text reversed, then the close.
        /// (Mono's HttpListener does not accept WebSockets, so the handshake is written out here.)
        /// </summary>
        private static void ServeOnce(TcpListener listener, string[] received)
        {
            using (TcpClient client = listener.AcceptTcpClient())
            {
                NetworkStream s = client.GetStream();
                StringBuilder head = new StringBuilder();
                int b;
                while (!head.ToString().EndsWith("\r\n\r\n") && (b = s.ReadByte()) >= 0) head.Append((char)b);
                string key = null;
                foreach (string line in head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.None))
                    if (line.StartsWith("Sec-WebSocket-Key:", StringComparison.OrdinalIgnoreCase)) key = line.Substring(18).Trim();
                string accept;
                using (SHA1 sha = SHA1.Create())
                    accept = Convert.ToBase64String(sha.ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
                byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
                s.Write(answer, 0, answer.Length);
                while (true)
                {
                    int opcode = s.ReadByte() & 0x0f;
                    int len = s.ReadByte() & 0x7f;
                    if (len == 126) len = (s.ReadByte() << 8) | s.ReadByte();
                    byte[] mask = new byte[4];
                    s.Read(mask, 0, 4);
                    byte[] data = new byte[len];
                    for (int r = 0; r < len; ) r += s.Read(data, r, len - r);
                    for (int i = 0; i < len; i++) data[i] ^= mask[i % 4];
                    if (opcode == 8)
                    {
                        s.Write(new byte[] { 0x88, 0x00 }, 0, 2);
                        return;
                    }
                    string text = Encoding.UTF8.GetString(data);
                    received[0] = text;
                    char[] reversed = text.ToCharArray();
                    Array.Reverse(reversed);
                    byte[] reply = Encoding.UTF8.GetBytes(new string(reversed));
                    s.WriteByte(0x81);
                    s.WriteByte((byte)reply.Length);
                    s.Write(reply, 0, reply.Length);
                }
            }
        }

        [Fact]
        public void SendsAMessageAsJsonToTheSignPageSocketAndReadsTheAnswer()
        {
            TcpListener listener = new TcpListener(IPAddress.IPv6Any, 12345);
            listener.Server.DualMode = true;
            listener.Start();
            string[] received = new string[1];
            Thread server = new Thread(() => ServeOnce(listener, received)) { IsBackground = true };
            server.Start();
            try
            {
                WebSocketManager ws = WebSocketManager.GetInstance();
                // Not connected yet: sending connects first.
                ws.SendMessageAsync(new { action = "sign", file = "投标.pdf" }).Wait(10000);
                string answer = ws.ReceiveMessageAsync().Result;
                ws.CloseAsync().Wait(10000);

                Assert.Equal("{\"action\":\"sign\",\"file\":\"投标.pdf\"}", received[0]);
                Assert.Equal("}\"fdp.标投\":\"elif\",\"ngis\":\"noitca\"{", answer);
                Assert.True(server.Join(10000));
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
