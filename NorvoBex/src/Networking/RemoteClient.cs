/*
 * Sends a serialized request packet over TCP and turns the reply into a ScanRecord. Each frame, in
 * both directions, is a type byte, a 12-byte text length header from EncodeLength, and then the
 * payload. SendRequest uses a fresh socket to a fixed host and port and always closes it.
 * ExecuteRemote and ExecutePooled get sockets from SocketPool, give them back after a success and
 * close them after a failure. ExecutePooled falls back to ExecuteRemote on any error, and both
 * throw ScanFailedException for a record with a negative version.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using CaErrors;
using Serialization;
using ScanErrors;
using ScanRecords;
using Networking2;
using AgentProtocol;
using RequestPacket = AgentProtocol.AgentPacket;

namespace Networking
{
    internal class RemoteClient
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal RemoteClient()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RemoteClient Create()
        {
            return new RemoteClient();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ScanRecord SendRequest(RequestPacket request)
        {
            string host = StringTable.StringTable.GetString2(77192);
            int port = 40013;
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(host), port);
            socket.NoDelay = true;
            // Lingering with a zero timeout makes Close reset the connection at once, dropping any
            // unsent data instead of shutting down gracefully.
            LingerOption lingerOption = new LingerOption(true, 0);
            socket.LingerState = lingerOption;
            socket.Connect(endPoint);
            byte[] payload = PacketSerializer.Serialize(request);
            int length = payload.Length;
            byte[] lengthBytes = EncodeLength(length);
            MemoryStream frame = new MemoryStream();
            frame.WriteByte(2);
            // Exactly 12 header bytes are written, so EncodeLength must return at least 12 bytes
            // or Write throws.
            frame.Write(lengthBytes, 0, 12);
            frame.Write(payload, 0, length);
            socket.Send(frame.ToArray());
            NetworkStream networkStream = new NetworkStream(socket);
            // The reply's type byte is read and ignored. Only the length header decides how much
            // payload is read.
            byte[] typeByte = ReadPayload(networkStream, 1);
            byte[] lengthHeader = ReadPayload(networkStream, 12);
            byte[] response = ReadPayload(networkStream, DecodeLength(lengthHeader));
            return PacketSerializer.Deserialize(response);
            }
            finally
            {
                socket.Close();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ScanRecord ExecuteRemote(string host, int port, RequestPacket request)
        {
            Socket socket = null;
            ScanRecord record = null;
            try
            {
                socket = SocketPool.CreateConnection(host, port);
                NetworkStream networkStream = new NetworkStream(socket);
                BinaryReader binaryReader = new BinaryReader(networkStream);
                BinaryWriter binaryWriter = new BinaryWriter(networkStream);
                byte[] payload = PacketSerializer.Serialize(request);
                int length = payload.Length;
                byte value = 2;
                // If the stream cannot write, nothing is sent. If it cannot read, responseLength
                // stays 0 and an empty array reaches Deserialize.
                if (networkStream.CanWrite)
                {
                    binaryWriter.Write(value);
                    binaryWriter.Write(EncodeLength(length));
                    binaryWriter.Write(payload);
                }
                int responseLength = 0;
                if (networkStream.CanRead)
                {
                    binaryReader.ReadByte();
                    responseLength = DecodeLength(binaryReader.ReadBytes(12));
                }
                byte[] response = new byte[0];
                if (networkStream.CanRead)
                {
                    response = ReadPayload(networkStream, responseLength);
                }
                record = PacketSerializer.Deserialize(response);
            }
            catch (Exception ex)
            {
                if (socket != null)
                {
                    SocketPool.CloseSocket(socket);
                }
                socket = null;
                throw new CodedException(StringTable.StringTable.GetString2(77220) + ex.ToString());
            }
            finally
            {
                if (socket != null)
                {
                    SocketPool.Release(socket);
                }
            }
            // This check runs after finally has released the socket. Because the catch always
            // rethrows, record is set here.
            if (record.GetVersion() < 0)
            {
                string message = StringTable.StringTable.GetString2(77282) + record.GetVersion().ToString() + StringTable.StringTable.GetString2(77300) + record.GetTag();
                throw new ScanFailedException(record.GetVersion(), message);
            }
            return record;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ScanRecord ExecutePooled(string host, int port, RequestPacket request)
        {
            Socket socket = null;
            ScanRecord record = null;
            try
            {
                // Polls the pool with no limit on attempts, sleeping 2 ms whenever no socket is
                // free.
                do
                {
                    socket = SocketPool.Acquire(host, port);
                    if (socket == null)
                    {
                        System.Threading.Thread.Sleep(2);
                    }
                } while (socket == null);
                NetworkStream networkStream = new NetworkStream(socket);
                BinaryReader binaryReader = new BinaryReader(networkStream);
                BinaryWriter binaryWriter = new BinaryWriter(networkStream);
                byte[] payload = PacketSerializer.Serialize(request);
                int length = payload.Length;
                byte value = 2;
                if (networkStream.CanWrite)
                {
                    binaryWriter.Write(value);
                    binaryWriter.Write(EncodeLength(length));
                    binaryWriter.Write(payload);
                }
                int responseLength = 0;
                if (networkStream.CanRead)
                {
                    binaryReader.ReadByte();
                    responseLength = DecodeLength(binaryReader.ReadBytes(12));
                }
                byte[] response = new byte[0];
                if (networkStream.CanRead)
                {
                    response = ReadPayload(networkStream, responseLength);
                }
                record = PacketSerializer.Deserialize(response);
            }
            catch (Exception)
            {
                SocketPool.CloseSocket(socket);
                socket = null;
                return ExecuteRemote(host, port, request);
            }
            finally
            {
                if (socket != null)
                {
                    SocketPool.Release(socket);
                }
            }
            // This check sits outside the try, so ScanFailedException is not caught by the
            // fallback above.
            if (record.GetVersion() < 0)
            {
                string message = StringTable.StringTable.GetString2(77282) + record.GetVersion().ToString() + StringTable.StringTable.GetString2(77300) + record.GetTag();
                throw new ScanFailedException(record.GetVersion(), message);
            }
            return record;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] EncodeLength(int length)
        {
            // The header's fixed 12-byte size relies on this format string producing text of that
            // width.
            return Encoding.Default.GetBytes(length.ToString(StringTable.StringTable.GetString2(77020)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int DecodeLength(byte[] data)
        {
            // Text that is not a number makes int.Parse throw FormatException. A negative value
            // throws InvalidDataException.
            int length = int.Parse(Encoding.Default.GetString(data));
            if (length < 0)
            {
                throw new InvalidDataException();
            }
            return length;
        }

        private static byte[] ReadPayload(Stream stream, int length)
        {
            MemoryStream buffer = new MemoryStream();
            byte[] chunk = new byte[8192];
            // Reads chunks of at most 8192 bytes and asks only for what remains. For example,
            // length 20000 reads 8192, 8192 and then 3616 bytes. If Read returns 0 because the
            // peer closed, the loop stops and returns a shorter array. A length of 0 returns an
            // empty array.
            while (buffer.Length < length)
            {
                int count = stream.Read(chunk, 0, (int)Math.Min(chunk.Length, length - buffer.Length));
                if (count == 0)
                {
                    break;
                }
                buffer.Write(chunk, 0, count);
            }
            return buffer.ToArray();
        }
    }
}
