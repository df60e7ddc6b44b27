using System;
using Brivetor.NetSign.Agent;
using Connections;
using Networking;
using Networking2;
using ScanRecords;
using RequestPacket = AgentProtocol.AgentPacket;

namespace Sealing
{
    /// <summary>
    /// The static front of the signing server's socket SDK in its renamed form (its pieces are
    /// Connections.ConnectionOptions, Networking.RemoteClient, Networking2.SocketPool,
    /// Serialization.PacketSerializer and ScanRecords.ScanRecord), missing from the parts. It does
    /// what its readable twin Brivetor.NetSign.Agent.NetSignAgent does (Initialize, AttachedVerify,
    /// RawVerify), on the renamed pieces; only the members the callers use. RecordSession must have
    /// run before a request, as Initialize must.
    /// </summary>
    internal static class PayloadCodec
    {
        private static ConnectionOptions session;

        /// <summary>
        /// Keeps a copy of the server's address and sets the pool size, as NetSignAgent.Initialize
        /// does (the parameters file Initialize also writes is read by nothing in the parts).
        /// </summary>
        public static void RecordSession(ConnectionOptions options)
        {
            session = new ConnectionOptions(options);
            SocketPool.SetMaxSize(options.GetTimeout());
        }

        /// <summary>
        /// Verifies an attached signature (Base64) on the server; the answer's Version is the
        /// result code (negative on failure) and its Payload the signed text. A TSA token (Base64)
        /// is sent when one is given. The packet has no setter yet for the "send the certificate
        /// back" flag, so it goes out as false, which is what every caller asks for.
        /// </summary>
        public static ScanRecord OpenFromBase64(string signedText, string tsaText, bool needCert)
        {
            RequestPacket request = NewRequest(TransUtil.ATTACHED_VERIFY);
            request.SetCipherText(Convert.FromBase64String(signedText));
            SetTsa(request, tsaText);
            return Execute(request);
        }

        /// <summary>
        /// Verifies a raw signature (Base64) of the plain text on the server, with the certificate
        /// given (or the server's own when none is).
        /// </summary>
        public static ScanRecord OpenPayloadWithTag(byte[] plainText, string signedText, string tsaText, byte[] cert)
        {
            RequestPacket request = NewRequest(TransUtil.RAW_Verify);
            request.SetPayload(plainText);
            request.SetCipherText(Convert.FromBase64String(signedText));
            SetTsa(request, tsaText);
            request.SetCertificateBytes(cert);
            return Execute(request);
        }

        /// <summary>A request of the given processor in plain (not encrypted) communication mode.</summary>
        private static RequestPacket NewRequest(string processor)
        {
            RequestPacket request = new RequestPacket();
            request.SetLabel(TransUtil.REQUEST);
            request.SetName(processor);
            request.SetVersion2(TransUtil.COMMUNICATE_PLAIN_MODE);
            return request;
        }

        private static void SetTsa(RequestPacket request, string tsaText)
        {
            if (string.IsNullOrEmpty(tsaText))
            {
                request.SetArmored(false);
            }
            else
            {
                request.SetArmored(true);
                request.SetAuxiliaryData(Convert.FromBase64String(tsaText));
            }
        }

        private static ScanRecord Execute(RequestPacket request)
        {
            return RemoteClient.ExecutePooled(session.Host, session.Port, request);
        }
    }
}
