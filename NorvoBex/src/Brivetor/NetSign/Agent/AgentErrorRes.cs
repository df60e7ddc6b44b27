/*
 * Defines the negative integer result codes the agent reports, grouped by failure area: server
 * address and connection, message transport and class, Base64 coding, compression, format,
 * encryption, certificate lookup and content checks.
 */
namespace Brivetor.NetSign.Agent
{
	internal class AgentErrorRes
	{
		public const int INVALID_SERVER_IP = - 1000;
		public const int NEW_CONNECTION_ERROR = - 1001;
		public const int GET_CONNECTION_ERROR = - 1002;
		public const int TRANS_MSG_ERROR = - 1003;
		public const int SOCKET_INTERRUPTED_ERROR = - 1004;
		public const int INVALID_MSG_CLASS = - 1005;
		/// <summary>
		/// The codes jump from -1005 to -1010, so no constant here uses -1006 through -1009.
		/// </summary>
		public const int BASE64_ENCODE_ERROR = - 1010;
		public const int BASE64_DECODE_ERROR = - 1011;
		public const int ZIP_MSG_ERROR = - 1012;
		public const int UNZIP_MSG_ERROR = - 1013;
		public const int INVALID_MSG_FORMAT = - 1014;
		public const int ENCRYPT_MSG_ERROR = - 1015;
		public const int DECRYPT_MSG_ERROR = - 1016;
		public const int GET_SIGNCERTEXTERN_ERROR = - 1017;
		public const int INVALID_CHARACTER_CONTENT = - 1018;
		public const int INVALID_BYTEARRAY_CONTENT = - 1019;
		public const int INVALID_FORM_CONTENT = - 1020;
		public const int INVALID_FILE_CONTENT = - 1021;
	}
}
