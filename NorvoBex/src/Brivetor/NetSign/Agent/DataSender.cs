/*
 * Sends a message to the signing server over TCP and decodes the reply. A request frame is the
 * byte 0x02, a 12-digit decimal length and the body built by ByteRotator.generateData. The reply
 * is read as one leading byte (ignored), a 12-digit length, and a body passed to
 * ByteRotator.genMsg. SendAndReceive takes a pooled connection, polling every 2 ms, and on any
 * exception retries once through SandAndReceiveAgain on a new connection. Both pooled methods
 * return the socket to the pool only on success and throw ServerProcessException when the decoded
 * result is negative.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Text;
using System.Threading;

// 提供通讯功能

namespace Brivetor.NetSign.Agent {

	/// <summary>
	/// 数据包发送与接收器.
	/// </summary>
	class DataSender {

		internal DataSender() { }

		internal static DataSender GetInstance() {
			return new DataSender();
		}

		/// <summary>
		/// A standalone variant that opens its own socket to a fixed endpoint, bypassing the pool,
		/// and closes it in finally; unlike the pooled methods, it does not check the result code.
		/// </summary>
		internal NSMessageOpt SendAndReceive0(NSMessage req) {
			string strIP = "192.168.0.69";
			int iPort = 40013;

			Socket socket = new Socket(AddressFamily.InterNetwork, 
				SocketType.Stream, ProtocolType.Tcp);
			try {
			IPEndPoint ipEndPoint = new IPEndPoint(IPAddress.Parse(strIP),iPort);
			socket.NoDelay = true;
			// Enabling linger with a zero timeout makes Close abort the connection at once instead
			// of shutting it down gracefully.
			LingerOption lingerOption = new LingerOption(true, 0);
			socket.LingerState = lingerOption;
			socket.Connect(ipEndPoint);

			byte[] buf = ByteRotator.generateData(req);
			int iLength = buf.Length;
				
			byte[] requestContentDataLength = Int2bytes(iLength);
			MemoryStream requestData = new MemoryStream();
			requestData.WriteByte(0x02);
			requestData.Write(requestContentDataLength, 0, 12);
			requestData.Write(buf, 0, iLength);

			socket.Send(requestData.ToArray());

			NetworkStream networkStream = new NetworkStream(socket);
			// The first reply byte is read and ignored.
			byte[] tagData = ReadContent(networkStream, 1);
			byte[] lengthData = ReadContent(networkStream, 12);
			int responseContentDataLength  = Bytes2int(lengthData);
			byte[] responseContentData = ReadContent(networkStream, responseContentDataLength);

			return ByteRotator.genMsg(responseContentData);
			} finally {
				socket.Close();
			}
		}

		/// <summary>
		/// The retry path uses getNewConnection and does not retry again. Any failure, including a
		/// parse error in genMsg, becomes a NetSignAgentException carrying the original exception's
		/// text.
		/// </summary>
		internal static NSMessageOpt SandAndReceiveAgain(string strIP, 
			int iPort, NSMessage req) {

			Socket socket = null;
			NSMessageOpt res = null;
			try {
				socket = ConnectionPool.getNewConnection(strIP, iPort);
				NetworkStream ns = new NetworkStream(socket);

				BinaryReader br = new BinaryReader(ns);
				BinaryWriter bw = new BinaryWriter(ns);

				byte[] buf = ByteRotator.generateData(req);
				int iLength = buf.Length;

				byte b = 0x02;
				if (ns.CanWrite) {
					bw.Write(b);
					bw.Write(Int2bytes(iLength));
					bw.Write(buf);
				}

				int responseContentDataLength = 0;
				if (ns.CanRead) {
					br.ReadByte();
					responseContentDataLength = Bytes2int(br.ReadBytes(12));
				}
				byte[] responseContentData = new byte[0];
				if (ns.CanRead) {
					responseContentData = ReadContent(ns, responseContentDataLength);
				}

				res = ByteRotator.genMsg(responseContentData);
			} catch(Exception e) {
				if (socket != null) {
					ConnectionPool.forceClose(socket);
				}
				// Cleared after forceClose so the finally block does not return a closed socket to
				// the pool.
				socket = null;
				
				throw new NetSignAgentException("Error while send and receive:" + e.ToString());
			} finally {
				// put connection to pool
				if (socket != null) {
					ConnectionPool.close(socket);
				}
			}

			if (res.GetResult() < 0) {
				string errMsg = "Errid :" + res.GetResult() + " Errmsgis :" + res.GetErrMsg();
				throw new ServerProcessException(res.GetResult(), errMsg);
			}

			return res;
		}

		internal static NSMessageOpt SendAndReceive(string strIP, int iPort, NSMessage req) {
			Socket socket = null;
			NSMessageOpt res = null;
			try {
				// Loops until the pool returns a non-null socket, sleeping 2 ms between attempts,
				// with no timeout.
				while (socket == null) {
					socket = ConnectionPool.getConnection(strIP, iPort);
					if (socket == null) {
						Thread.Sleep(2);
					}
				}
				NetworkStream ns = new NetworkStream(socket);

				BinaryReader br = new BinaryReader(ns);
				BinaryWriter bw = new BinaryWriter(ns);

				byte[] buf = ByteRotator.generateData(req);
				int iLength = buf.Length;

				byte b = 0x02;
				if (ns.CanWrite) {
					bw.Write(b);
					bw.Write(Int2bytes(iLength));
					bw.Write(buf);
				}

				int responseContentDataLength = 0;
				if (ns.CanRead) {
					br.ReadByte();
					responseContentDataLength = Bytes2int(br.ReadBytes(12));
				}
				byte[] responseContentData = new byte[0];
				if (ns.CanRead) {
					responseContentData = ReadContent(ns, responseContentDataLength);
				}

				res = ByteRotator.genMsg(responseContentData);
			} catch(Exception) {
				ConnectionPool.forceClose(socket);
				socket = null;
				return SandAndReceiveAgain(strIP, iPort, req);
			} finally {
				// put connection to pool
				if (socket != null) {
					ConnectionPool.close(socket);
				}
			}

			// This check sits outside the try block, so an error reported by the server is thrown
			// directly and is not retried.
			if (res.GetResult() < 0) {
				string errMsg = "Errid :" + res.GetResult() + " Errmsgis :" + res.GetErrMsg();
				throw new ServerProcessException(res.GetResult(), errMsg);
			}

			return res;
		}

		private static byte[] Int2bytes(int n) {
			string l = n.ToString("000000000000");
			return System.Text.Encoding.Default.GetBytes(l);
		}

		/// <summary>
		/// Parses the 12-digit length text; for example, "000000001024" becomes 1024.
		/// </summary>
		private static int Bytes2int(byte[] bs) {
			return int.Parse(System.Text.Encoding.Default.GetString(bs));
		}

		/// <summary>
		/// Reads exactly length bytes unless the stream ends first, in which case it returns what
		/// arrived. For example, 20000 bytes arrive in chunks of at most 8192: 8192, 8192, then
		/// 3616. A length of 0 returns an empty array, and a negative length throws.
		/// </summary>
		private static byte[] ReadContent(Stream stream, int length) {
			if (length < 0) {
				throw new NetSignAgentException("Invalid response length:" + length);
			}
			MemoryStream content = new MemoryStream();
			byte[] chunk = new byte[8192];
			int remaining = length;
			while (remaining > 0) {
				int n = stream.Read(chunk, 0, Math.Min(chunk.Length, remaining));
				if (n <= 0) {
					break;
				}
				content.Write(chunk, 0, n);
				remaining -= n;
			}
			return content.ToArray();
		}
	}
}
