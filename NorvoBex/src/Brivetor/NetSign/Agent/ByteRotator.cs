/*
 * Converts an NSMessage into a flat sequence of byte records, and parses a reply sequence back
 * into an NSMessageOpt. Every record has the same layout: one tag byte, one class byte, a length
 * written as 12 zero-padded decimal digits in text, then that many value bytes. generateData
 * writes the request fields in a fixed order. It skips null strings and arrays, but it always
 * emits the comm-mode, zip, use-TSA and trans-cert records. genMsg walks the records in whatever
 * order they arrive and dispatches on the tag byte. Both directions encode strings and length text
 * with Encoding.Default, so every length counts encoded bytes, not characters.
 */
using System.Text;

// 封装创建消息结构

namespace Brivetor.NetSign.Agent
{
	/// <summary>
	/// 消息转换器.
	/// </summary>
	class ByteRotator
	{
		#region protected variables
		#region tag
		/// <summary>
		/// Tag byte, the first byte of each record, which genMsg switches on. Only tags that have a
		/// case in genMsg are stored on the result; the reader skips every other tag by its length.
		/// </summary>
		protected const byte TAG_PROCESSOR = 0x01;			
		protected const byte TAG_TYPE = 0x02;					
		protected const byte TAG_CLIENT_ID = 0x03;			
		protected const byte TAG_RESULT = 0x04;					
		protected const byte TAG_ERROR_MSG = 0x05;				
		protected const byte TAG_COMM_MODE = 0x06;				
		protected const byte TAG_ZIP_MODE = 0x07;		
		protected const byte TAG_ENC_KEY = 0x08;			
		protected const byte TAG_KEY_KASH = 0x09;			
		protected const byte TAG_PLAIN_TEXT = 0x0A;		
		protected const byte TAG_CRYPTO_TEXT = 0x0B;	
		protected const byte TAG_TSA_TEXT = 0x0C;			
		protected const byte TAG_USE_TSA = 0x0D;			
		protected const byte TAG_CERT = 0x0E;					
		/// <summary>
		/// generateData writes this tag, but genMsg has no case for it, so a trans-cert record in a
		/// reply goes to the default branch and is skipped.
		/// </summary>
		protected const byte TAG_TRANS_CERT = 0x0F;			
		protected const byte TAG_ENC_CERT_DN = 0x10;			
		protected const byte TAG_SIGN_CERT_DN = 0x11;		
		protected const byte TAG_DIGEST_ALG = 0x12;		
		protected const byte TAG_SYMMETRICAL_ALG = 0x13;
		protected const byte TAG_SIGN_CERT_SUBJECT = 0x14;
		protected const byte TAG_SIGN_CERT_SERNUMBER = 0x15;
		protected const byte TAG_SIGN_CERT_ISSUER_SUBJECT = 0x16;
		protected const byte TAG_SIGN_CERT_START_TIME = 0x17;
		protected const byte TAG_SIGN_CERT_END_TIME = 0x18;
		protected const byte TAG_ENC_CERT_SUBJECT = 0x19;
		protected const byte TAG_ENC_CERT_SERNUMBER = 0x1A;
		protected const byte TAG_ENC_CERT_ISSUER_SUBJECT = 0x1B;
		protected const byte TAG_ENC_CERT_START_TIME = 0x1C;
		protected const byte TAG_ENC_CERT_END_TIME = 0x1D;
		protected const byte TAG_TSA_GEN_TIME = 0x1E;
		#endregion tag

		#region class
		/// <summary>
		/// Class byte, the second byte of each record. genMsg reads it and throws it away, so the
		/// value's form is implied by the tag alone. In generateData, 'S' goes with fields written
		/// from strings, 'b' with byte arrays and the comm-mode byte, and 'B' with the boolean
		/// flags.
		/// </summary>
		protected const byte CLS_PROCESSOR = (byte)'S';
		protected const byte CLS_TYPE = (byte)'S';
		protected const byte CLS_CLIENT_ID = (byte)'S';
		protected const byte CLS_RESULT = (byte)'b';
		protected const byte CLS_ERROR_MSG = (byte)'S';
		protected const byte CLS_COMM_MODE = (byte)'b';
		protected const byte CLS_ZIP_MODE = (byte)'B';
		protected const byte CLS_ENC_KEY = (byte)'b';
		protected const byte CLS_KEY_HASH = (byte)'b';
		protected const byte CLS_PLAIN_TEXT = (byte)'b';
		protected const byte CLS_CRYPTO_TEXT = (byte)'b';
		protected const byte CLS_TSA_TEXT = (byte)'b';
		protected const byte CLS_USE_TSA = (byte)'B';
		protected const byte CLS_CERT = (byte)'b';
		protected const byte CLS_TRANS_CERT = (byte)'B';
		protected const byte CLS_ENC_CERT_DN = (byte)'S';
		protected const byte CLS_SIGN_CERT_DN = (byte)'S';
		protected const byte CLS_DIGEST_ALG = (byte)'S';
		protected const byte CLS_SYMMETRICAL_ALG = (byte)'S';
		protected const byte CLS_SIGN_CERT_SUBJECT = (byte)'S';
		protected const byte CLS_SIGN_CERT_SERNUMBER = (byte)'S';
		protected const byte CLS_SIGN_CERT_ISSUER_SUBJECT = (byte)'S';
		protected const byte CLS_SIGN_CERT_START_TIME = (byte)'S';
		protected const byte CLS_SIGN_CERT_END_TIME = (byte)'S';
		protected const byte CLS_ENC_CERT_SUBJECT = (byte)'S';
		protected const byte CLS_ENC_CERT_SERNUMBER = (byte)'S';
		protected const byte CLS_ENC_CERT_ISSUER_SUBJECT = (byte)'S';
		protected const byte CLS_ENC_CERT_START_TIME = (byte)'S';
		protected const byte CLS_ENC_CERT_END_TIME = (byte)'S';
		protected const byte CLS_TSA_GEN_TIME = (byte)'S';
		#endregion class

		#region length
		protected const int LEN_INT = 4;
		protected const int LEN_BOOL = 1;
		protected const int LEN_BYTE = 1;
		#endregion length
		#endregion protected variables

		internal ByteRotator() { }

		/// <summary>
		/// Builds the request body. For example, a processor of "AB" produces 0x01, 'S',
		/// "000000000002", 'A', 'B', which is 16 bytes. Each of the four records that are always
		/// present takes 15 bytes (tag, class, 12 length digits, one value byte), so a message with
		/// only those fields is 60 bytes long.
		/// </summary>
		internal static byte[] generateData(NSMessage msg) {
			System.IO.MemoryStream ms = new System.IO.MemoryStream();

			if (msg.GetProcessor() != null) {
				string processor = msg.GetProcessor();
				// The string is encoded before measuring, so len is the byte count, which can
				// exceed the character count for multi-byte characters. An empty string still
				// produces a record, with length 0.
				byte[] strBytes = System.Text.Encoding.Default.GetBytes(processor);
				ms.WriteByte(TAG_PROCESSOR);
				ms.WriteByte(CLS_PROCESSOR);
				int len = strBytes.Length;
				// The length of any non-negative int formats to exactly 12 digit characters, which
				// is why exactly 12 bytes are copied from int2bytes.
				ms.Write(int2bytes(len), 0, 12);
				ms.Write(strBytes, 0, len);
			}
			// Because it is compared with null and assigned to a string, this GetType is the
			// message's own string-returning member, not object.GetType.
			if (msg.GetType() != null) {
				string messageType = msg.GetType();
				byte[] strBytes = System.Text.Encoding.Default.GetBytes(messageType);
				ms.WriteByte(TAG_TYPE);
				ms.WriteByte(CLS_TYPE);
				int len = strBytes.Length;
				ms.Write(int2bytes(len), 0, 12);
				ms.Write(strBytes, 0, len);
			}
			// The comm mode is always written, with a length of 1 and a single value byte; the
			// cast keeps only the low 8 bits of the mode.
			ms.WriteByte(TAG_COMM_MODE);
			ms.WriteByte(CLS_COMM_MODE);
			ms.Write(int2bytes(sizeof(byte) * 1), 0, 12);
			ms.WriteByte((byte)msg.GetCommunicateMode());
			// The zip flag is always written as one byte, 0x01 for true and 0x00 for false; genMsg
			// treats only 0x01 as true.
			ms.WriteByte(TAG_ZIP_MODE);
			ms.WriteByte(CLS_ZIP_MODE);
			ms.Write(int2bytes(sizeof(bool) * 1), 0, 12);
			if (msg.IsZipMode()) {
				ms.WriteByte((byte)0x01);
			} else {
				ms.WriteByte((byte)0x00);
			}

			// Byte-array fields are written raw, with no text encoding. A null array leaves the
			// record out, while an empty array writes a record of length 0.
			if (msg.GetPlainText() != null) {
				byte[] bs = msg.GetPlainText();
				ms.WriteByte(TAG_PLAIN_TEXT);
				ms.WriteByte(CLS_PLAIN_TEXT);
				int len = bs.Length;
				ms.Write(int2bytes(len), 0, 12);
				ms.Write(bs, 0, len);
			}

			if (msg.GetCryptoText() != null) {
				byte[] bs = msg.GetCryptoText();
				ms.WriteByte(TAG_CRYPTO_TEXT);
				ms.WriteByte(CLS_CRYPTO_TEXT);
				int len = bs.Length;
				ms.Write(int2bytes(len), 0, 12);
				ms.Write(bs, 0, len);
			}

			if (msg.GetTSAText() != null) {
				byte[] bs = msg.GetTSAText();
				ms.WriteByte(TAG_TSA_TEXT);
				ms.WriteByte(CLS_TSA_TEXT);
				int len = bs.Length;
				ms.Write(int2bytes(len), 0, 12);
				ms.Write(bs, 0, len);
			}

			// The use-TSA flag takes the same one-byte 0x01/0x00 form as the zip flag and is
			// always present.
			ms.WriteByte(TAG_USE_TSA);
			ms.WriteByte(CLS_USE_TSA);
			ms.Write(int2bytes(sizeof(bool) * 1), 0, 12);
			if (msg.GetUsedTSA()) {
				ms.WriteByte((byte)0x01);
			} else {
				ms.WriteByte((byte)0x00);
			}

			// The four string fields that follow (encryption DN, signing DN, digest and symmetric
			// algorithm names) use the same encode-then-measure pattern as the processor field.
			if (msg.GetEncCertDN() != null) {
				string encCertDN = msg.GetEncCertDN();
				byte[] strBytes = System.Text.Encoding.Default.GetBytes(encCertDN);
				ms.WriteByte(TAG_ENC_CERT_DN);
				ms.WriteByte(CLS_ENC_CERT_DN);
				int len = strBytes.Length;
				ms.Write(int2bytes(len), 0, 12);
				ms.Write(strBytes, 0, len);
			}

			if (msg.GetSignCertDN() != null) {
				string signCertDN = msg.GetSignCertDN();
				byte[] strBytes = System.Text.Encoding.Default.GetBytes(signCertDN);
				ms.WriteByte(TAG_SIGN_CERT_DN);
				ms.WriteByte(CLS_SIGN_CERT_DN);
				int len = strBytes.Length;
				ms.Write(int2bytes(len), 0, 12);
				ms.Write(strBytes, 0, len);
			}

			if (msg.GetDigestAlg() != null) {
				string digestAlg = msg.GetDigestAlg();
				byte[] strBytes = System.Text.Encoding.Default.GetBytes(digestAlg);
				ms.WriteByte(TAG_DIGEST_ALG);
				ms.WriteByte(CLS_DIGEST_ALG);
				int len = strBytes.Length;
				ms.Write(int2bytes(len), 0, 12);
				ms.Write(strBytes, 0, len);
			}

			if (msg.GetSymmetricalAlg() != null) {
				string symmetricalAlg = msg.GetSymmetricalAlg();
				byte[] strBytes = System.Text.Encoding.Default.GetBytes(symmetricalAlg);
				ms.WriteByte(TAG_SYMMETRICAL_ALG);
				ms.WriteByte(CLS_SYMMETRICAL_ALG);
				int len = strBytes.Length;
				ms.Write(int2bytes(len), 0, 12);
				ms.Write(strBytes, 0, len);
			}

			if (msg.GetCert() != null) {
				byte[] bs = msg.GetCert();
				ms.WriteByte(TAG_CERT);
				ms.WriteByte(CLS_CERT);
				int len = bs.Length;
				ms.Write(int2bytes(len), 0, 12);
				ms.Write(bs, 0, len);
			}

			// This flag is written as the characters '1' and '0' (0x31/0x30), not 0x01/0x00 like
			// the zip and use-TSA flags.
			ms.WriteByte(TAG_TRANS_CERT);
			ms.WriteByte(CLS_TRANS_CERT);
			ms.Write(int2bytes(sizeof(bool) * 1), 0, 12);
			if (msg.IsTransCert()) {
				ms.WriteByte(0x31);
			} else {
				ms.WriteByte(0x30);
			}

			return (ms.ToArray());
		}

		/// <summary>
		/// Formats n as 12 zero-padded decimal digits; for example, 37 becomes "000000000037".
		/// genMsg and DataSender parse the same text back with int.Parse.
		/// </summary>
		private static byte[] int2bytes(int n) {
			string l = n.ToString("000000000000");
			return System.Text.Encoding.Default.GetBytes(l);
		}

		/// <summary>
		/// Guards each variable-length read. The length must be non-negative and no larger than the
		/// bytes left after the current position, or a NetSignAgentException is thrown; this keeps
		/// every array allocated in genMsg within the input's size. Example: with 10 bytes left, a
		/// length of 10 passes and 11 throws.
		/// </summary>
		private static int checkLength(System.IO.MemoryStream src, int length) {
			if (length < 0 || length > src.Length - src.Position) {
				throw new NetSignAgentException("Invalid field length:" + length);
			}
			return length;
		}

		/// <summary>
		/// Parses records until fewer than two bytes remain unread, so empty or one-byte input
		/// returns an NSMessageOpt with nothing set. A length text that is not a number makes
		/// int.Parse throw, and nothing here catches that exception.
		/// </summary>
		internal static NSMessageOpt genMsg(byte[] data) {
			System.IO.MemoryStream src = new System.IO.MemoryStream(data);
			NSMessageOpt res = new NSMessageOpt();
			while (src.Position < (data.Length - 1)) {
				byte tag = (byte)src.ReadByte();
				switch (tag) {
					case TAG_PROCESSOR:	{
						// Discards the class byte; it is never checked against the tag.
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						// Parses the length text, for example "000000000005" to 5, before
						// checkLength bounds it against the remaining input.
						int length = int.Parse(Encoding.Default.GetString(bytes));
						byte[] processor = new byte[checkLength(src, length)];
						src.Read(processor, 0, length);
						string strProcessor = Encoding.Default.GetString(processor);
						res.SetProcessor(strProcessor);
						break;
					}
					case TAG_TYPE: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int length = int.Parse(Encoding.Default.GetString(bytes));
						byte[] type = new byte[checkLength(src, length)];
						src.Read(type, 0, length);
						string strType = Encoding.Default.GetString(type);
						res.SetType(strType);
						break;
					}
					// The result value is itself decimal text, parsed to an int. For example, a
					// length of "000000000002" followed by "-1" gives -1, and DataSender turns any
					// negative result into a ServerProcessException.
					case TAG_RESULT: {
						src.ReadByte();
						byte[] bsr = new byte[12];
						src.Read(bsr, 0, 12);
						int l = int.Parse(Encoding.Default.GetString(bsr));
						byte[] bs = new byte[checkLength(src, l)];
						src.Read(bs, 0, l);
						int result = int.Parse(Encoding.Default.GetString(bs));
						res.SetResult(result);
						break;
					}
					case TAG_ERROR_MSG: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int length = int.Parse(Encoding.Default.GetString(bytes));
						byte[] errorMsg = new byte[checkLength(src, length)];
						src.Read(errorMsg, 0, length);
						string strErrorMsg = Encoding.Default.GetString(errorMsg);
						res.SetErrMsg(strErrorMsg);
						break;
					}
					// The 12-digit length is read but not parsed; the next single byte is taken as
					// the mode, and reading resumes right after it, so this case relies on the
					// length being 1.
					case TAG_COMM_MODE: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int commMode = src.ReadByte();
						res.SetCommunicateMode(commMode);
						break;
					}
					// The flag is true only for the byte 0x01. Any other byte gives false, as does
					// the -1 that ReadByte returns at the end of the stream.
					case TAG_ZIP_MODE: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int b = src.ReadByte();
						res.SetZipMode(b == 0x01);
						break;
					}
					// Byte-array fields (plain text, crypto text, TSA text and certificate) are
					// stored exactly as read, without decoding.
					case TAG_PLAIN_TEXT: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int length = int.Parse(Encoding.Default.GetString(bytes));
						byte[] plainText = new byte[checkLength(src, length)];
						src.Read(plainText, 0, length);
						res.SetPlainText(plainText);
						break;
					}
					case TAG_CRYPTO_TEXT: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int length = int.Parse(Encoding.Default.GetString(bytes));
						byte[] cryptoText = new byte[checkLength(src, length)];
						src.Read(cryptoText, 0, length);
						res.SetCryptoText(cryptoText);
						break;
					}
					case TAG_TSA_TEXT: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int length = int.Parse(Encoding.Default.GetString(bytes));
						byte[] tsaText = new byte[checkLength(src, length)];
						src.Read(tsaText, 0, length);
						res.SetTSAText(tsaText);
						break;
					}
					// Handled like the zip flag: the length is skipped and one byte is read, with
					// only 0x01 counting as true.
					case TAG_USE_TSA: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int b = src.ReadByte();
						res.SetUsedTSA(b == 0x01);
						break;
					}
					case TAG_CERT: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int length = int.Parse(Encoding.Default.GetString(bytes));
						byte[] bCert = new byte[checkLength(src, length)];
						src.Read(bCert, 0, length);
						res.SetCert(bCert);
						break;
					}
					// String fields are decoded with Encoding.Default, the same encoding
					// generateData uses to write them.
					case TAG_ENC_CERT_DN: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int length = int.Parse(Encoding.Default.GetString(bytes));
						byte[] encCertDNs = new byte[checkLength(src, length)];
						src.Read(encCertDNs, 0, length);
						string sEncCertDNs = Encoding.Default.GetString(encCertDNs);
						res.SetEncCertDN(sEncCertDNs);
						break;
					}
					case TAG_SIGN_CERT_DN: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int length = int.Parse(Encoding.Default.GetString(bytes));
						byte[] signCertDNs = new byte[checkLength(src, length)];
						src.Read(signCertDNs, 0, length);
						string sSignCertDNs = Encoding.Default.GetString(signCertDNs);
						res.SetSignCertDN(sSignCertDNs);
						break;
					}
					case TAG_DIGEST_ALG: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int length = int.Parse(Encoding.Default.GetString(bytes));
						byte[] digestAlgs = new byte[checkLength(src, length)];
						src.Read(digestAlgs, 0, length);
						string sDigestAlgs = Encoding.Default.GetString(digestAlgs);
						res.SetDigestAlg(sDigestAlgs);
						break;
					}
					case TAG_SYMMETRICAL_ALG: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int length = int.Parse(Encoding.Default.GetString(bytes));
						byte[] symmAlgs = new byte[checkLength(src, length)];
						src.Read(symmAlgs, 0, length);
						string sSymmAlgs = Encoding.Default.GetString(symmAlgs);
						res.SetSymmetricalAlg(sSymmAlgs);
						break;
					}
					// The certificate subject, serial number, issuer and validity-time fields from
					// here on arrive only in replies, because generateData never writes these
					// tags.
					case TAG_SIGN_CERT_SUBJECT: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int length = int.Parse(Encoding.Default.GetString(bytes));
						byte[] signSubject = new byte[checkLength(src, length)];
						src.Read(signSubject, 0, length);
						string sSignSubject = Encoding.Default.GetString(signSubject);
						res.SetSignSubject(sSignSubject);
						break;
					}
					case TAG_SIGN_CERT_SERNUMBER: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int length = int.Parse(Encoding.Default.GetString(bytes));
						byte[] signSerNumber = new byte[checkLength(src, length)];
						src.Read(signSerNumber, 0, length);
						string sSignSerNumber = Encoding.Default.GetString(signSerNumber);
						res.SetSignSerNumber(sSignSerNumber);
						break;
					}
					case TAG_SIGN_CERT_ISSUER_SUBJECT: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int length = int.Parse(Encoding.Default.GetString(bytes));
						byte[] signIssuerSubject = new byte[checkLength(src, length)];
						src.Read(signIssuerSubject, 0, length);
						string sSignIssuerSubject = Encoding.Default.GetString(signIssuerSubject);
						res.SetSignIssuerSubject(sSignIssuerSubject);
						break;
					}
					case TAG_SIGN_CERT_START_TIME: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int length = int.Parse(Encoding.Default.GetString(bytes));
						byte[] signStartTime = new byte[checkLength(src, length)];
						src.Read(signStartTime, 0, length);
						string sSignStartTime = Encoding.Default.GetString(signStartTime);
						res.SetSignStartTime(sSignStartTime);
						break;
					}
					case TAG_SIGN_CERT_END_TIME: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int length = int.Parse(Encoding.Default.GetString(bytes));
						byte[] signEndTime = new byte[checkLength(src, length)];
						src.Read(signEndTime, 0, length);
						string sSignEndTime = Encoding.Default.GetString(signEndTime);
						res.SetSignEndTime(sSignEndTime);
						break;
					}
					case TAG_ENC_CERT_SUBJECT: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int length = int.Parse(Encoding.Default.GetString(bytes));
						byte[] encSubject = new byte[checkLength(src, length)];
						src.Read(encSubject, 0, length);
						string sEncSubject = Encoding.Default.GetString(encSubject);
						res.SetEncSubject(sEncSubject);
						break;
					}
					case TAG_ENC_CERT_SERNUMBER: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int length = int.Parse(Encoding.Default.GetString(bytes));
						byte[] encSerNumber = new byte[checkLength(src, length)];
						src.Read(encSerNumber, 0, length);
						string sEncSerNumber = Encoding.Default.GetString(encSerNumber);
						res.SetEncSerNumber(sEncSerNumber);
						break;
					}
					case TAG_ENC_CERT_ISSUER_SUBJECT: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int length = int.Parse(Encoding.Default.GetString(bytes));
						byte[] encIssuerSubject = new byte[checkLength(src, length)];
						src.Read(encIssuerSubject, 0, length);
						string sEncIssuerSubject = Encoding.Default.GetString(encIssuerSubject);
						res.SetEncIssuerSubject(sEncIssuerSubject);
						break;
					}
					case TAG_ENC_CERT_START_TIME: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int length = int.Parse(Encoding.Default.GetString(bytes));
						byte[] encStartTime = new byte[checkLength(src, length)];
						src.Read(encStartTime, 0, length);
						string sEncStartTime = Encoding.Default.GetString(encStartTime);
						res.SetEncStartTime(sEncStartTime);
						break;
					}
					case TAG_ENC_CERT_END_TIME: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int length = int.Parse(Encoding.Default.GetString(bytes));
						byte[] encEndTime = new byte[checkLength(src, length)];
						src.Read(encEndTime, 0, length);
						string sEncEndTime = Encoding.Default.GetString(encEndTime);
						res.SetEncEndTime(sEncEndTime);
						break;
					}
					// The TSA generation time is stored as the text received, without any date
					// parsing.
					case TAG_TSA_GEN_TIME: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int length = int.Parse(Encoding.Default.GetString(bytes));
						byte[] tsaGenTime = new byte[checkLength(src, length)];
						src.Read(tsaGenTime, 0, length);
						string sTSAGenTime = Encoding.Default.GetString(tsaGenTime);
						res.SetTSAGenerateTime(sTSAGenTime);
						break;
					}
					// Unknown tags are skipped by their length so that the loop stays aligned on
					// the next record. These include client id, encryption key, the 0x09 tag,
					// trans cert and anything above 0x1E.
					default: {
						src.ReadByte();
						byte[] bytes = new byte[12];
						src.Read(bytes, 0, 12);
						int length = int.Parse(Encoding.Default.GetString(bytes));
						byte[] tmp = new byte[checkLength(src, length)];
						src.Read(tmp, 0, length);
						break;
					}
				}
			}
			return res;
		}
	}
}
