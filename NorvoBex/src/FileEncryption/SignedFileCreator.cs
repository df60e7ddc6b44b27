/*
 * Builds one or more encrypted, signed container files from a list of source files, using a
 * string-keyed parameter dictionary and a CA object that supplies certificates, session-key
 * wrapping, signing and decryption. Create first parses the parameters and checks the
 * certificates; nothing is written until every check passes. Then, for each target, it opens an
 * output stream shared with a FileHelper and writes the header nodes. Each source is encrypted
 * with its own session key and written as Base64 while a running SHA-1 is fed. Signatures, wrapped
 * keys, hashes and trailer nodes follow. When the algorithm's value is not 0, the CA then decrypts
 * the output and compares the result against the source hashes. NeedsSeparator decides which
 * entries are followed by the item separator.
 */
using Bootstrap;
using NorvoBex;
using NorvoBex.Bizlogic;
using NorvoBex.TBFile;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;

namespace FileEncryption {
	/// <summary>
	/// Has no fields, so all state for one run lives in the locals of Create, and one instance can
	/// be reused across calls.
	/// </summary>
	internal class SignedFileCreator : ICreateTBFile {
		/// <summary>
		/// Returns RtnMsg.Good only after every target is written and, where checked, decrypts back
		/// to the source hashes. Each failed check returns its own RtnMsg.Error early. Required
		/// keys are read with the indexer, so a missing one throws KeyNotFoundException; that
		/// exception, like any other, is caught and turned into an error result, so callers never
		/// see a throw. After an early return, the partly written target is left on disk, closed by
		/// the finally block.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RtnMsg Create(CABase ca, Dictionary<string, string> parameters) {
			DateTime startTime = DateTime.Now;
			// listSeparator joins values inside one entry (extra certificate paths, and the
			// wrapped keys of one source). itemSeparator divides entries per source (source and
			// target lists, keys, signatures, content, hash lists).
			string listSeparator = StringTable.o7oUlc1uaB(11720);
			string itemSeparator = StringTable.o7oUlc1uaB(11736);
			RtnMsg rtnMsg = null;
			string certEncrypt = "";
			string certConext = "";
			string receiverCert = "";
			string signerCertPath = "";
			string certSN = "";
			FileHelper fileHelper = new FileHelper();
			// Both default to the caller's CA and are replaced only when the matching type
			// parameter is set and a certificate needs them.
			CABase receiverCA = ca;
			CABase extraCA = ca;
			string contentHash = "";
			string encryptedKeys = "";
			// Per-file read percentage is scaled by progressScale before it reaches the bar, so
			// each file moves the bar at most to 70: 50% read gives (int)(50 * 0.7) = 35.
			int percent = 0;
			float progressScale = 0.7f;
			int sourceCount = 0;
			// Value 0 puts every source into each target; value 1, set further down, pairs source
			// i with target i.
			AlvorioCAType.EXOWGeixuiA4Tg5swpN pairingMode = (AlvorioCAType.EXOWGeixuiA4Tg5swpN)0;
			// Declared outside the try so the finally block can close whatever target is open when
			// a return or exception leaves the method.
			FileStream outputStream = null;
			try {
				ComFunction.ShowLog(StringTable.o7oUlc1uaB(740210));
				CABase.UpdateProgressBar(StringTable.o7oUlc1uaB(740234), new decimal(5));
				string sourceFiles = parameters[StringTable.o7oUlc1uaB(740270)];
				string targetFiles = parameters[StringTable.o7oUlc1uaB(740296)];
				string receiverCertPath = "";
				if (parameters.ContainsKey(StringTable.o7oUlc1uaB(740320))) {
					receiverCertPath = parameters[StringTable.o7oUlc1uaB(740320)];
				}
				// Required and parsed case-insensitively; text that matches no member makes
				// Enum.Parse throw, which ends in the catch block.
				AlvorioCAType.EpCreateTBFileSKCryptType skCryptType = (AlvorioCAType.EpCreateTBFileSKCryptType)Enum.Parse(typeof(AlvorioCAType.EpCreateTBFileSKCryptType), parameters[StringTable.o7oUlc1uaB(740340)], true);
				// Defaults to SHA1 when the key is absent or empty. It governs the session-key,
				// file, signature, key-list and metadata hashes, but not the content hasher, which
				// is always SHA-1.
				AlvorioCAType.EpCreateTBFileHashMode hashMode = AlvorioCAType.EpCreateTBFileHashMode.SHA1;
				if (parameters.ContainsKey(StringTable.o7oUlc1uaB(740362)) && !string.IsNullOrEmpty(parameters[StringTable.o7oUlc1uaB(740362)])) {
					hashMode = (AlvorioCAType.EpCreateTBFileHashMode)Enum.Parse(typeof(AlvorioCAType.EpCreateTBFileHashMode), parameters[StringTable.o7oUlc1uaB(740362)], true);
				}
				AlvorioCAType.EpCreateTBFileAlgorithm algorithm = (AlvorioCAType.EpCreateTBFileAlgorithm)Enum.Parse(typeof(AlvorioCAType.EpCreateTBFileAlgorithm), parameters[StringTable.o7oUlc1uaB(740378)], true);
				string headerValue = parameters[StringTable.o7oUlc1uaB(740400)];
				string cryptInfoValue = parameters[StringTable.o7oUlc1uaB(2074)];
				string primaryId = parameters[StringTable.o7oUlc1uaB(3052)];
				string secondaryId = parameters[StringTable.o7oUlc1uaB(3076)];
				string extraValue = parameters[StringTable.o7oUlc1uaB(3246)];
				string trailerValueB = parameters[StringTable.o7oUlc1uaB(3578)];
				string trailerValueA = parameters[StringTable.o7oUlc1uaB(3558)];
				// Length in characters of a generated session key; a non-numeric value makes
				// Convert.ToInt32 throw and ends in the catch.
				int keyLength = 128;
				if (parameters.ContainsKey(StringTable.o7oUlc1uaB(740424)) && !string.IsNullOrEmpty(parameters[StringTable.o7oUlc1uaB(740424)])) {
					ComFunction.ShowLog(StringTable.o7oUlc1uaB(740444));
					keyLength = Convert.ToInt32(parameters[StringTable.o7oUlc1uaB(740424)]);
				}
				string receiverCAType = "";
				// Empty keeps ca as the receiver CA. One table value means look the CA up by the
				// receiver certificate's issuer; any other value is parsed as an integer CA type.
				if (parameters.ContainsKey(StringTable.o7oUlc1uaB(740482)) && !string.IsNullOrEmpty(parameters[StringTable.o7oUlc1uaB(740482)])) {
					ComFunction.ShowLog(StringTable.o7oUlc1uaB(740512));
					receiverCAType = parameters[StringTable.o7oUlc1uaB(740482)];
				}
				string extraCAType = "";
				if (parameters.ContainsKey(StringTable.o7oUlc1uaB(740560)) && !string.IsNullOrEmpty(parameters[StringTable.o7oUlc1uaB(740560)])) {
					ComFunction.ShowLog(StringTable.o7oUlc1uaB(740590));
					extraCAType = parameters[StringTable.o7oUlc1uaB(740560)];
				}
				List<string> extraCertPaths = new List<string>();
				// The list text is normalized with a table string and split on '*'; with no key,
				// the list stays empty and no extra-certificate work happens.
				if (parameters.ContainsKey(StringTable.o7oUlc1uaB(740634)) && !string.IsNullOrEmpty(parameters[StringTable.o7oUlc1uaB(740634)])) {
					ComFunction.ShowLog(StringTable.o7oUlc1uaB(740662));
					extraCertPaths.AddRange(parameters[StringTable.o7oUlc1uaB(740634)].Replace(listSeparator, StringTable.o7oUlc1uaB(740708)).Split(new char[] { '*' }));
				}
				ICryptoTransform envelopeTransform = null;
				AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm envelopeAlgorithm = AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm.NONE;
				// With TripDes, the envelope key is the MD5 digest of the UTF-8 text returned by
				// MD5-hashing primaryId. Its 16 bytes are an accepted TripleDES key size. Any
				// other value leaves envelopeTransform null.
				if (parameters.ContainsKey(StringTable.o7oUlc1uaB(740714)) && !string.IsNullOrEmpty(parameters[StringTable.o7oUlc1uaB(740714)])) {
					envelopeAlgorithm = (AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm)Enum.Parse(typeof(AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm), parameters[StringTable.o7oUlc1uaB(740714)], true);
					if (envelopeAlgorithm == AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm.TripDes) {
						TripleDESCryptoServiceProvider envelopeProvider = new TripleDESCryptoServiceProvider();
						string keySource = ComFunction.HashString(primaryId, Encoding.UTF8, AlvorioCAType.EpCreateTBFileHashMode.MD5);
						envelopeProvider.Key = ComFunction.HashStringRtnByte(Encoding.UTF8.GetBytes(keySource), AlvorioCAType.EpCreateTBFileHashMode.MD5);
						envelopeProvider.Mode = CipherMode.ECB;
						envelopeTransform = envelopeProvider.CreateEncryptor();
					}
				}
				// Both are assigned before the target loop, which is the first place the
				// FileHelper writes.
				fileHelper.Transform = envelopeTransform;
				fileHelper.IsEncrypt = ((int)envelopeAlgorithm).ToString();
				AlvorioCAType.IsNeedTBRCert(skCryptType);
				ComFunction.ShowLog(StringTable.o7oUlc1uaB(740752));
				// Sources are validated in full before anything is written, so a bad path fails
				// without creating any target.
				if (string.IsNullOrEmpty(sourceFiles)) {
					return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.GNcyO9nGXf, StringTable.o7oUlc1uaB(740776));
				}
				// Every listed source must exist; the first missing one is reported by path and
				// stops the run.
				string[] sourcePaths = sourceFiles.Replace(itemSeparator, StringTable.o7oUlc1uaB(740708)).Split(new char[] { '*' });
				foreach (string path in sourcePaths) {
					if (!File.Exists(path)) {
						return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.DucyhEKZJs, StringTable.o7oUlc1uaB(740810) + path);
					}
				}
				sourceCount = sourcePaths.Length;
				if (string.IsNullOrEmpty(targetFiles)) {
					return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.nuwyiAf2bi, StringTable.o7oUlc1uaB(740838));
				}
				string[] targetPaths = targetFiles.Replace(itemSeparator, StringTable.o7oUlc1uaB(740708)).Split(new char[] { '*' });
				// Targets must be one file or one per source. With 3 sources, 1 target packs all
				// three into it, 3 targets pair them, and 2 targets is an error.
				if (targetPaths.Length != 1 && targetPaths.Length != sourceCount) {
					return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.AXwyJ65xYT, StringTable.o7oUlc1uaB(740876));
				}
				// One source with one target is not treated as pairing, so it keeps mode 0 and the
				// single-entry verification path.
				if (targetPaths.Length == sourceCount && targetPaths.Length > 1) {
					pairingMode = (AlvorioCAType.EXOWGeixuiA4Tg5swpN)1;
				}
				ComFunction.ShowLog(StringTable.o7oUlc1uaB(740924));
				// The receiver certificate is loaded only for wrapping modes that need it. Its DER
				// export, in Base64, is kept for the receiver-certificate node written later.
				if (AlvorioCAType.IsNeedZBRCert(skCryptType)) {
					if (!File.Exists(receiverCertPath)) {
						return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.VRRyutxymY, StringTable.o7oUlc1uaB(740950) + receiverCertPath);
					}
					X509Certificate2 receiverCertificate = ComFunction.GetCertFromFile(receiverCertPath);
					if (receiverCertificate == null) {
						return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.tuCyM5JEXl, StringTable.o7oUlc1uaB(740972));
					}
					receiverCert = Convert.ToBase64String(receiverCertificate.Export(X509ContentType.Cert));
					// The check counts as passed when it returns null or a result with empty
					// RtnContent; otherwise its message is prefixed and returned as is.
					rtnMsg = ComFunction.IsQualificationEncryCert(ca, receiverCertificate);
					if (rtnMsg != null && rtnMsg.RtnContent != "") {
						rtnMsg.RtnContent = StringTable.o7oUlc1uaB(741014) + rtnMsg.RtnContent;
						return rtnMsg;
					}
					// An issuer lookup that finds no CA falls back to the caller's CA instead of
					// failing.
					if (receiverCAType.Equals(StringTable.o7oUlc1uaB(8718))) {
						receiverCA = AlvorioCAType.GetCABaseByIssuer(receiverCertificate.Issuer);
						ComFunction.ShowLog(string.Format(StringTable.o7oUlc1uaB(741038), receiverCertificate.Issuer, receiverCA == null ? null : receiverCA.GetType().ToString()));
						if (receiverCA == null) {
							receiverCA = ca;
						}
					} else if (!receiverCAType.Equals("")) {
						// int.Parse throws on non-numeric text, and CAInit(-1) returning 0 is
						// treated as an initialization failure.
						receiverCA = AlvoRioCA.GetCAInstance(int.Parse(receiverCAType));
						if (receiverCA.CAInit(-1) == 0) {
							return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.WQDvlt2KMx, StringTable.o7oUlc1uaB(741090));
						}
					}
				}
				ComFunction.ShowLog(StringTable.o7oUlc1uaB(741120));
				// Loads the signer's own certificates. certConext is parsed as the signing
				// certificate. certEncrypt is written to a file under the startup path, because
				// the GetEncryptSK calls below take signerCertPath. The encryption certificate
				// must then qualify, match the signer's serial when the CA asks for that, and
				// carry the same subject.
				if (AlvorioCAType.IsNeedTBRCert(skCryptType)) {
					certEncrypt = ca.GetCertEncrypt();
					certConext = ca.GetCertConext();
					ComFunction.ShowLog(StringTable.o7oUlc1uaB(741162) + certConext);
					signerCertPath = Application.StartupPath + StringTable.o7oUlc1uaB(741184);
					X509Certificate2 signCertificate = new X509Certificate2(Encoding.UTF8.GetBytes(certConext));
					File.WriteAllText(signerCertPath, ComFunction.VTJyjE6JYX(certEncrypt));
					X509Certificate2 encryptCertificate = new X509Certificate2(Encoding.UTF8.GetBytes(certEncrypt));
					rtnMsg = ComFunction.IsQualificationEncryCert(ca, encryptCertificate);
					if (rtnMsg != null && rtnMsg.RtnContent != "") {
						rtnMsg.RtnContent = StringTable.o7oUlc1uaB(741240) + rtnMsg.RtnContent;
						return rtnMsg;
					}
					certSN = ca.GetCertSN();
					// Serials are compared after removing a table string from both sides and
					// upper-casing them, so formatting differences between the two sources do not
					// cause a mismatch.
					if (ca.IsNeedCheckGetCertSN() && !signCertificate.SerialNumber.Replace(StringTable.o7oUlc1uaB(4802), "").ToUpper().Equals(certSN.Replace(StringTable.o7oUlc1uaB(4802), "").ToUpper())) {
						return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.kHoyzPU8YJ, StringTable.o7oUlc1uaB(741264));
					}
					if (!encryptCertificate.Subject.Equals(signCertificate.Subject)) {
						return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.Vemv6nYEnX, string.Format(StringTable.o7oUlc1uaB(741308), signCertificate.Subject, encryptCertificate.Subject));
					}
				} else {
					ComFunction.ShowLog(StringTable.o7oUlc1uaB(741396));
				}
				// Every extra certificate must exist, parse and qualify before extraCA is created.
				// extraCAType must then be set, because an empty value makes int.Parse throw, and
				// the catch reports it.
				if (extraCertPaths != null && extraCertPaths.Count > 0) {
					foreach (string extraCertPath in extraCertPaths) {
						if (!File.Exists(extraCertPath)) {
							return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.r1LyKB4ake, StringTable.o7oUlc1uaB(741424) + extraCertPath);
						}
						X509Certificate2 extraCertificate = ComFunction.GetCertFromFile(extraCertPath);
						if (extraCertificate == null) {
							return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.kDCv9PmbBA, StringTable.o7oUlc1uaB(741452) + extraCertPath);
						}
						rtnMsg = ComFunction.IsQualificationEncryCert(ca, extraCertificate);
						if (rtnMsg != null && rtnMsg.RtnContent != "") {
							rtnMsg.RtnContent = StringTable.o7oUlc1uaB(741494) + rtnMsg.RtnContent;
							return rtnMsg;
						}
					}
					extraCA = AlvoRioCA.GetCAInstance(int.Parse(extraCAType));
					if (extraCA.CAInit(-1) == 0) {
						return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.bHgvRPLMyJ, StringTable.o7oUlc1uaB(741518));
					}
				}
				CABase.UpdateProgressBar(StringTable.o7oUlc1uaB(741548), new decimal(10));
				// Each target starts with fresh key, hash and file-hash lists, an empty
				// encryptedKeys string and a new SHA-1 hasher, so nothing carries over between
				// targets.
				for (int targetIndex = 0; targetIndex < targetPaths.Length; targetIndex++) {
					ComFunction.ShowLog(string.Format(StringTable.o7oUlc1uaB(741584), targetPaths[targetIndex]));
					// FileMode.Create truncates an existing file. The stream is handed to the
					// FileHelper so that its node writes and the raw content writes below land in
					// the same file, in call order.
					outputStream = File.Open(targetPaths[targetIndex], FileMode.Create, FileAccess.Write);
					fileHelper.Write = outputStream;
					List<string> sessionKeys = new List<string>();
					List<string> keyHashes = new List<string>();
					List<string> fileHashes = new List<string>();
					encryptedKeys = "";
					HashAlgorithm contentHasher = SHA1.Create();
					// The header nodes are written in a fixed order: header, crypt info carrying
					// the algorithm and wrapping mode as integer attributes, then the signer
					// serial. The content section opens after them.
					fileHelper.WriteFileStr(StringTable.o7oUlc1uaB(741604));
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(2044), headerValue, null, true);
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(2074), cryptInfoValue, new Dictionary<string, string> {
						{
							StringTable.o7oUlc1uaB(741816), ((int)algorithm).ToString()
						},
						{
							StringTable.o7oUlc1uaB(741824), ((int)skCryptType).ToString()
						}
					}, false);
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(2134), certSN, null, true);
					ComFunction.ShowLog(string.Format(StringTable.o7oUlc1uaB(741832), new object[0]));
					fileHelper.WriteFileStr(StringTable.o7oUlc1uaB(2220));
					// Without pairing, the range is every source (0 to sourceCount-1). With
					// pairing, target 2 covers only source 2, so each target holds exactly one
					// entry.
					int firstSource = ((int)pairingMode == 0) ? 0 : targetIndex;
					int endSource = ((int)pairingMode == 0) ? sourceCount : (targetIndex + 1);
					for (int sourceIndex = firstSource; sourceIndex < endSource; sourceIndex++) {
						string sessionKey = "";
						string sourcePath = sourcePaths[sourceIndex];
						// Decides whether this entry is followed by itemSeparator in the content,
						// the key list and the hash stream.
						bool appendSeparator = NeedsSeparator(sourceCount, pairingMode, sourceIndex);
						// A supplied session key is reused unchanged for every source; otherwise a
						// new one is built per source.
						if (parameters.ContainsKey(StringTable.o7oUlc1uaB(741876)) && !string.IsNullOrEmpty(parameters[StringTable.o7oUlc1uaB(741876)])) {
							ComFunction.ShowLog(StringTable.o7oUlc1uaB(741898));
							sessionKey = parameters[StringTable.o7oUlc1uaB(741876)];
						} else {
							// Counts 32 characters per GUID after removing a table string. For
							// keyLength 128, parts 0 to 3 run, appending four GUIDs, and Substring
							// trims the text to exactly 128 characters; it throws if the text came
							// out shorter.
							for (int part = 0; part * 32 < keyLength; part++) {
								sessionKey += Guid.NewGuid().ToString().Replace(StringTable.o7oUlc1uaB(122), "");
							}
							sessionKey = sessionKey.Substring(0, keyLength);
						}
						sessionKeys.Add(sessionKey);
						// The hash of the plain session key goes into the hash list node, so a
						// reader can check a recovered key without seeing the key itself.
						keyHashes.Add(ComFunction.HashString(sessionKey, Encoding.UTF8, hashMode));
						ComFunction.ShowLog(string.Format(StringTable.o7oUlc1uaB(741928), sourceIndex, skCryptType.ToString()));
						string encryptedKey = "";
						string decryptedKey;
						// NONE stores the key as is. TB wraps it for the signer and ZB for the
						// receiver. TB_ZB wraps the signer's result again for the receiver. ZB_TB
						// wraps the receiver's result again for the signer. ZBAndZX_TB does as
						// ZB_TB and then adds one signer-wrapped copy per extra certificate.
						switch (skCryptType) {
							case AlvorioCAType.EpCreateTBFileSKCryptType.NONE: {
								encryptedKey = sessionKey;
								break;
							}
							case AlvorioCAType.EpCreateTBFileSKCryptType.TB: {
								encryptedKey = ca.GetEncryptSK(sessionKey, signerCertPath);
								if (string.IsNullOrEmpty(encryptedKey)) {
									return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.g0WvL64WpY, StringTable.o7oUlc1uaB(741978));
								}
								ComFunction.ShowLog(StringTable.o7oUlc1uaB(741998) + signerCertPath);
								decryptedKey = ca.GetDecryptSK(encryptedKey);
								// Round trip through the signer's own decryption; a wrap that
								// cannot be undone stops the run before any content is written for
								// this source.
								if (decryptedKey != sessionKey) {
									return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.OtFv7ZvRS6, StringTable.o7oUlc1uaB(742788));
								}
								break;
							}
							case AlvorioCAType.EpCreateTBFileSKCryptType.ZB: {
								// No round trip is possible here, since only the receiver can undo
								// this wrap; an empty result is the only failure detected.
								encryptedKey = receiverCA.GetEncryptSK(sessionKey, receiverCertPath);
								if (string.IsNullOrEmpty(encryptedKey)) {
									return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.pogvH5PkMJ, StringTable.o7oUlc1uaB(742036));
								}
								ComFunction.ShowLog(StringTable.o7oUlc1uaB(742056) + receiverCertPath);
								break;
							}
							case AlvorioCAType.EpCreateTBFileSKCryptType.TB_ZB: {
								string signerKey = ca.GetEncryptSK(sessionKey, signerCertPath);
								if (string.IsNullOrEmpty(signerKey)) {
									return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.g0WvL64WpY, StringTable.o7oUlc1uaB(741978));
								}
								ComFunction.ShowLog(StringTable.o7oUlc1uaB(741998) + signerCertPath);
								decryptedKey = ca.GetDecryptSK(signerKey);
								if (decryptedKey != sessionKey) {
									return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.OtFv7ZvRS6, StringTable.o7oUlc1uaB(742834));
								}
								encryptedKey = receiverCA.GetEncryptSK(signerKey, receiverCertPath);
								if (string.IsNullOrEmpty(encryptedKey)) {
									return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.pogvH5PkMJ, StringTable.o7oUlc1uaB(742036));
								}
								ComFunction.ShowLog(StringTable.o7oUlc1uaB(742076) + receiverCertPath);
								break;
							}
							case AlvorioCAType.EpCreateTBFileSKCryptType.ZB_TB: {
								string receiverKey = receiverCA.GetEncryptSK(sessionKey, receiverCertPath);
								if (string.IsNullOrEmpty(receiverKey)) {
									return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.pogvH5PkMJ, StringTable.o7oUlc1uaB(742036));
								}
								ComFunction.ShowLog(StringTable.o7oUlc1uaB(742076) + receiverCertPath);
								encryptedKey = ca.GetEncryptSK(receiverKey, signerCertPath);
								if (string.IsNullOrEmpty(encryptedKey)) {
									return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.g0WvL64WpY, StringTable.o7oUlc1uaB(741978));
								}
								ComFunction.ShowLog(StringTable.o7oUlc1uaB(741998) + signerCertPath);
								decryptedKey = ca.GetDecryptSK(encryptedKey);
								// The check compares against receiverKey, not the session key,
								// because the signer wrapped the receiver's output.
								if (decryptedKey != receiverKey) {
									return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.OtFv7ZvRS6, StringTable.o7oUlc1uaB(742834));
								}
								break;
							}
							case AlvorioCAType.EpCreateTBFileSKCryptType.ZBAndZX_TB: {
								string receiverKey = receiverCA.GetEncryptSK(sessionKey, receiverCertPath);
								if (string.IsNullOrEmpty(receiverKey)) {
									return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.pogvH5PkMJ, StringTable.o7oUlc1uaB(742036));
								}
								ComFunction.ShowLog(StringTable.o7oUlc1uaB(742076) + receiverCertPath);
								string combinedKey = ca.GetEncryptSK(receiverKey, signerCertPath);
								if (string.IsNullOrEmpty(combinedKey)) {
									return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.g0WvL64WpY, StringTable.o7oUlc1uaB(741978));
								}
								ComFunction.ShowLog(StringTable.o7oUlc1uaB(741998) + signerCertPath);
								decryptedKey = ca.GetDecryptSK(combinedKey);
								if (decryptedKey != receiverKey) {
									return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.OtFv7ZvRS6, StringTable.o7oUlc1uaB(742874));
								}
								// Each extra certificate wraps the plain session key, and the
								// signer wraps that result. With two extra certificates, the entry
								// becomes R + L + W1 + L + W2, where L is listSeparator.
								foreach (string extraCertPath in extraCertPaths) {
									string extraKey = extraCA.GetEncryptSK(sessionKey, extraCertPath);
									if (string.IsNullOrEmpty(extraKey)) {
										return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.CQ0vgrqv12, StringTable.o7oUlc1uaB(742114));
									}
									ComFunction.ShowLog(StringTable.o7oUlc1uaB(742134) + extraCertPath);
									string wrappedKey = ca.GetEncryptSK(extraKey, signerCertPath);
									if (string.IsNullOrEmpty(wrappedKey)) {
										return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.g0WvL64WpY, StringTable.o7oUlc1uaB(741978));
									}
									ComFunction.ShowLog(StringTable.o7oUlc1uaB(741998) + signerCertPath);
									decryptedKey = ca.GetDecryptSK(wrappedKey);
									if (decryptedKey != extraKey) {
										return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.OtFv7ZvRS6, StringTable.o7oUlc1uaB(742834));
									}
									combinedKey = combinedKey + listSeparator + wrappedKey;
								}
								encryptedKey = combinedKey;
								break;
							}
							default: {
								return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.nHGysS5Swu, StringTable.o7oUlc1uaB(742172));
							}
						}
						// Entries are joined without a trailing separator: three sources in one
						// target give K0 S K1 S K2, with S being itemSeparator. In pairing mode,
						// each target holds a single key.
						if (appendSeparator) {
							encryptedKeys = encryptedKeys + encryptedKey + itemSeparator;
						} else {
							encryptedKeys += encryptedKey;
						}
						ComFunction.ShowLog(StringTable.o7oUlc1uaB(742196) + encryptedKeys);
						CABase.UpdateProgressBar(string.Format(StringTable.o7oUlc1uaB(742212), sourceIndex + 1), new decimal(20));
						long sourceLength = new FileInfo(sourcePath).Length;
						// 786432 bytes (768 KiB) is a multiple of 3, so the Base64 text of each
						// full plain chunk ends without '=' padding, and consecutive chunks form
						// one continuous Base64 string.
						int bufferSize = 786432;
						ComFunction.l3TyXo30mF(40, bufferSize, sourceLength, sourceCount);
						// The hash is taken over the plain source before encryption. It is later
						// signed, listed in the hash node, and compared with the result of the
						// post-write decryption.
						string fileHash = ComFunction.HashFile(sourcePath, hashMode);
						fileHashes.Add(fileHash);
						FileStream inputStream = File.Open(sourcePath, FileMode.Open, FileAccess.Read, FileShare.Read);
						try {
							switch (algorithm) {
								case AlvorioCAType.EpCreateTBFileAlgorithm.AES: {
									// Key and IV come from the same derivation stream, so the call
									// order matters: the first 16 bytes are the key and the next
									// 16 the IV. Swapping the calls swaps them and breaks
									// decryption elsewhere.
									Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(sessionKey, new byte[8]);
									RijndaelManaged aesProvider = new RijndaelManaged();
									aesProvider.Key = deriveBytes.GetBytes(16);
									aesProvider.Mode = CipherMode.CBC;
									aesProvider.Padding = PaddingMode.PKCS7;
									aesProvider.IV = deriveBytes.GetBytes(16);
									byte[] readBuffer = new byte[bufferSize];
									byte[] cipherBuffer = new byte[bufferSize];
									int readTotal = 0;
									byte[] hashOutput = new byte[bufferSize / 3 * 4];
									using (ICryptoTransform encryptor = aesProvider.CreateEncryptor()) {
										int readCount;
										// The last chunk is recognized by Position reaching Length
										// and goes through TransformFinalBlock, which adds the
										// PKCS7 padding. An empty source makes the loop body never
										// run, so nothing is written and its zero length is never
										// divided by.
										while ((readCount = inputStream.Read(readBuffer, 0, readBuffer.Length)) > 0) {
											readTotal += readCount;
											if (inputStream.Position == inputStream.Length) {
												byte[] finalBlock = encryptor.TransformFinalBlock(readBuffer, 0, readCount);
												byte[] encoded = Encoding.ASCII.GetBytes(Convert.ToBase64String(finalBlock));
												outputStream.Write(encoded, 0, encoded.Length);
												// Only the last entry of a target finalizes the
												// hasher. Earlier entries keep the hash open, so the
												// separator appended after them is hashed too. With
												// two sources, the hash covers content0 + separator
												// + content1, exactly as written.
												if (appendSeparator) {
													contentHasher.TransformBlock(encoded, 0, encoded.Length, hashOutput, 0);
												} else {
													contentHasher.TransformFinalBlock(encoded, 0, encoded.Length);
												}
											} else {
												int cipherLength = encryptor.TransformBlock(readBuffer, 0, readCount, cipherBuffer, 0);
												byte[] encoded = Encoding.ASCII.GetBytes(Convert.ToBase64String(cipherBuffer, 0, cipherLength));
												outputStream.Write(encoded, 0, encoded.Length);
												contentHasher.TransformBlock(encoded, 0, encoded.Length, hashOutput, 0);
											}
											// Uses long arithmetic so large files do not overflow:
											// 1,572,864 of 3,145,728 bytes read gives 50, shown on
											// the bar as 35.
											percent = (int)(readTotal * 100L / sourceLength);
											CABase.UpdateProgressBar(string.Format(StringTable.o7oUlc1uaB(742266), sourceIndex + 1, percent), (decimal)((int)(percent * progressScale)));
										}
									}
									break;
								}
								case AlvorioCAType.EpCreateTBFileAlgorithm.NETTripDes: {
									PasswordDeriveBytes passwordDeriveBytes = new PasswordDeriveBytes(sessionKey, new byte[8]);
									// The 3DES key is derived with algorithm and hash names from
									// the string table. The provider below is given its own 8-byte
									// IV separately from this call.
									byte[] tripleDesKey = passwordDeriveBytes.CryptDeriveKey(StringTable.o7oUlc1uaB(7548), StringTable.o7oUlc1uaB(7570), 0, new byte[8]);
									byte[] readBuffer = new byte[bufferSize];
									byte[] cipherBuffer = new byte[bufferSize];
									int readTotal = 0;
									byte[] hashOutput = new byte[bufferSize / 3 * 4];
									TripleDESCryptoServiceProvider tripleDesProvider = new TripleDESCryptoServiceProvider();
									tripleDesProvider.Key = tripleDesKey;
									tripleDesProvider.Mode = CipherMode.CBC;
									tripleDesProvider.Padding = PaddingMode.PKCS7;
									tripleDesProvider.IV = new byte[8];
									using (ICryptoTransform encryptor = tripleDesProvider.CreateEncryptor()) {
										int readCount;
										while ((readCount = inputStream.Read(readBuffer, 0, readBuffer.Length)) > 0) {
											readTotal += readCount;
											if (inputStream.Position == inputStream.Length) {
												byte[] finalBlock = encryptor.TransformFinalBlock(readBuffer, 0, readCount);
												byte[] encoded = Encoding.ASCII.GetBytes(Convert.ToBase64String(finalBlock));
												outputStream.Write(encoded, 0, encoded.Length);
												if (appendSeparator) {
													contentHasher.TransformBlock(encoded, 0, encoded.Length, hashOutput, 0);
												} else {
													contentHasher.TransformFinalBlock(encoded, 0, encoded.Length);
												}
											} else {
												int cipherLength = encryptor.TransformBlock(readBuffer, 0, readCount, cipherBuffer, 0);
												byte[] encoded = Encoding.ASCII.GetBytes(Convert.ToBase64String(cipherBuffer, 0, cipherLength));
												outputStream.Write(encoded, 0, encoded.Length);
												contentHasher.TransformBlock(encoded, 0, encoded.Length, hashOutput, 0);
											}
											percent = (int)(readTotal * 100L / sourceLength);
											CABase.UpdateProgressBar(string.Format(StringTable.o7oUlc1uaB(742266), sourceIndex + 1, percent), (decimal)((int)(percent * progressScale)));
										}
									}
									break;
								}
								// The plain bytes are written as Base64. The hashing decision is
								// made after writing, using the same last-chunk test as the cipher
								// branches.
								case AlvorioCAType.EpCreateTBFileAlgorithm.NONE: {
									byte[] readBuffer = new byte[bufferSize];
									int readTotal = 0;
									byte[] hashOutput = new byte[bufferSize / 3 * 4];
									int readCount;
									while ((readCount = inputStream.Read(readBuffer, 0, readBuffer.Length)) > 0) {
										readTotal += readCount;
										byte[] encoded = Encoding.ASCII.GetBytes(Convert.ToBase64String(readBuffer, 0, readCount));
										outputStream.Write(encoded, 0, encoded.Length);
										if (inputStream.Position == inputStream.Length) {
											if (appendSeparator) {
												contentHasher.TransformBlock(encoded, 0, encoded.Length, hashOutput, 0);
											} else {
												contentHasher.TransformFinalBlock(encoded, 0, encoded.Length);
											}
										} else {
											contentHasher.TransformBlock(encoded, 0, encoded.Length, hashOutput, 0);
										}
										percent = (int)(readTotal * 100L / sourceLength);
										CABase.UpdateProgressBar(string.Format(StringTable.o7oUlc1uaB(742266), sourceIndex + 1, percent), (decimal)((int)(percent * progressScale)));
									}
									break;
								}
								case AlvorioCAType.EpCreateTBFileAlgorithm.SM4: {
									break;
								}
								// Any other algorithm value goes through CertificateProviderBase.
								// PynjSCge9 is tried with up to four flag values until one returns
								// true, then called once more with RRBUFtRKw. The session key's
								// ASCII bytes are fed through fSd1ag3fA, vIvWSOCS2 and DZKnh3ZcS
								// into cipherKey before keyHash is released.
								default: {
									IntPtr provider = IntPtr.Zero;
									ComFunction.ShowLog(StringTable.o7oUlc1uaB(2250));
									if (!CertificateProviderBase.PynjSCge9(ref provider, null, null, CertificateProviderBase.ODK0YdwCV, 0u) && !CertificateProviderBase.PynjSCge9(ref provider, null, null, CertificateProviderBase.ODK0YdwCV, CertificateProviderBase.FGhwQAL3i) && !CertificateProviderBase.PynjSCge9(ref provider, null, null, CertificateProviderBase.ODK0YdwCV, CertificateProviderBase.x6NGu1Lay) && !CertificateProviderBase.PynjSCge9(ref provider, null, null, CertificateProviderBase.ODK0YdwCV, CertificateProviderBase.b5t5UmCuv)) {
										CertificateProviderBase.PynjSCge9(ref provider, null, null, CertificateProviderBase.RRBUFtRKw, CertificateProviderBase.b5t5UmCuv);
									}
									IntPtr keyHash = IntPtr.Zero;
									IntPtr cipherKey = IntPtr.Zero;
									CertificateProviderBase.fSd1ag3fA(provider, CertificateProviderBase.CrdaH51MO, 0u, 0u, ref keyHash);
									byte[] keyBytes = Encoding.ASCII.GetBytes(sessionKey);
									CertificateProviderBase.vIvWSOCS2(keyHash, keyBytes, (uint)keyBytes.Length, 0u);
									CertificateProviderBase.DZKnh3ZcS(provider, CertificateProviderBase.sKAZNSS72, keyHash, 0u, ref cipherKey);
									CertificateProviderBase.p5DB8B9qK(keyHash);
									// Reads take at most 768 bytes, a multiple of 3, into a
									// 777-byte buffer whose size is passed as the limit. The
									// 1200-byte encode buffer holds the Base64 of a full 777
									// bytes, which is 1036 characters.
									int blockSize = 777;
									byte[] dataBuffer = new byte[blockSize];
									byte[] encodeBuffer = new byte[1200];
									int dataLength = 0;
									int readTotal = 0;
									byte[] hashOutput = new byte[blockSize / 3 * 4];
									do {
										dataLength = inputStream.Read(dataBuffer, 0, 768);
										if (dataLength == 0) {
											break;
										}
										readTotal += dataLength;
										// The final chunk is the read that brings readTotal up to
										// sourceLength; only that call passes true, and the loop
										// stops there.
										if (readTotal < sourceLength) {
											CertificateProviderBase.uWMpPB6gc(cipherKey, IntPtr.Zero, false, 0, dataBuffer, ref dataLength, blockSize);
											dataLength = ComFunction.Base64Enc(dataBuffer, encodeBuffer, dataLength);
											outputStream.Write(encodeBuffer, 0, dataLength);
											contentHasher.TransformBlock(encodeBuffer, 0, dataLength, hashOutput, 0);
										} else {
											CertificateProviderBase.uWMpPB6gc(cipherKey, IntPtr.Zero, true, 0, dataBuffer, ref dataLength, blockSize);
											dataLength = ComFunction.Base64Enc(dataBuffer, encodeBuffer, dataLength);
											outputStream.Write(encodeBuffer, 0, dataLength);
											if (appendSeparator) {
												contentHasher.TransformBlock(encodeBuffer, 0, dataLength, hashOutput, 0);
											} else {
												contentHasher.TransformFinalBlock(encodeBuffer, 0, dataLength);
											}
										}
										percent = (int)(readTotal * 100L / sourceLength);
										CABase.UpdateProgressBar(string.Format(StringTable.o7oUlc1uaB(742266), sourceIndex + 1, percent), (decimal)((int)(percent * progressScale)));
									} while (readTotal < sourceLength);
									// Handles are released only when they were obtained, so a
									// failed acquisition leaves nothing to free.
									if (cipherKey != IntPtr.Zero) {
										CertificateProviderBase.t5HX6Ypd5(cipherKey);
									}
									if (provider != IntPtr.Zero) {
										CertificateProviderBase.c4Ckx6ZAH(provider, 0u);
									}
									break;
								}
							}
						}
						finally {
							// Disposed in finally so the source is released even when an
							// encryption branch throws.
							if (inputStream != null) {
								inputStream.Dispose();
							}
						}
						// The separator is both hashed and written, so the content hash stays
						// equal to the hash of the exact bytes in the file.
						if (appendSeparator) {
							byte[] separatorBytes = Encoding.ASCII.GetBytes(itemSeparator);
							contentHasher.TransformBlock(separatorBytes, 0, separatorBytes.Length, new byte[separatorBytes.Length], 0);
							fileHelper.WriteFileStr(itemSeparator);
						}
					}
					fileHelper.WriteFileStr(StringTable.o7oUlc1uaB(2390));
					StringBuilder hashBuilder = new StringBuilder();
					// Each byte of the finished digest is formatted with a table format string and
					// concatenated into contentHash.
					for (int index = 0; index < contentHasher.Hash.Length; index++) {
						hashBuilder.Append(contentHasher.Hash[index].ToString(StringTable.o7oUlc1uaB(7680)));
					}
					contentHash = hashBuilder.ToString();
					ComFunction.ShowLog(StringTable.o7oUlc1uaB(742328) + contentHash);
					CABase.UpdateProgressBar(string.Format(StringTable.o7oUlc1uaB(742354), new object[0]), new decimal(92));
					ComFunction.ShowLog(StringTable.o7oUlc1uaB(2470));
					// Every target has at least one source, so fileHashes[0] exists. Each file
					// hash is signed by the CA, and the signatures are joined with itemSeparator
					// in source order.
					string signatures = ca.SignData(fileHashes[0], 0);
					for (int index = 1; index < fileHashes.Count; index++) {
						signatures = signatures + itemSeparator + ca.SignData(fileHashes[index], 0);
					}
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(5674), signatures, null, false);
					string signaturesHash = ComFunction.HashString(signatures, Encoding.UTF8, hashMode);
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(2684), signaturesHash, null, false);
					// receiverCert stays empty when the wrapping mode needed no receiver
					// certificate; the CA type attribute is written either way.
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(5716), receiverCert, new Dictionary<string, string> {
						{
							StringTable.o7oUlc1uaB(742400),
							receiverCA.CAType().ToString()
						}
					}, true);
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(2736), certEncrypt, new Dictionary<string, string> {
						{
							StringTable.o7oUlc1uaB(742400),
							ca.CAType().ToString()
						}
					}, true);
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(2778), certConext, null, true);
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(5758), encryptedKeys, null, false);
					string encryptedKeysHash = ComFunction.HashString(encryptedKeys, Encoding.UTF8, hashMode);
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(3008), encryptedKeysHash, null, false);
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(3052), primaryId, null, true);
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(3076), secondaryId, null, true);
					string certUnitName = ca.GetCertUnitName();
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(3104), certUnitName, null, true);
					// This timestamp is prefixed to the machine key, extraValue and trailer values
					// before hashing, so each of those hashes is bound to this write time. For
					// example, machineKeyHash = hash(timestamp + machine key).
					string timestamp = DateTime.Now.ToString(StringTable.o7oUlc1uaB(3124));
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(3166), timestamp, null, false);
					string hashInput = ca.GetCurrentMachineKey();
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(3190), hashInput, null, true);
					hashInput = timestamp + hashInput;
					string machineKeyHash = ComFunction.HashString(hashInput, Encoding.UTF8, hashMode);
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(3214), machineKeyHash, null, false);
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(3246), extraValue, null, false);
					hashInput = timestamp + extraValue;
					string extraValueHash = ComFunction.HashString(hashInput, Encoding.UTF8, hashMode);
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(3264), extraValueHash, null, false);
					ComFunction.ShowLog(StringTable.o7oUlc1uaB(3290));
					StringBuilder hashListBuilder = new StringBuilder();
					// The hash list is the key hashes joined by itemSeparator, then a table
					// string, then the file hashes joined the same way. Two sources give kh0 S kh1
					// T fh0 S fh1.
					hashListBuilder.Append(keyHashes[0]);
					for (int index = 1; index < keyHashes.Count; index++) {
						hashListBuilder.Append(itemSeparator + keyHashes[index]);
					}
					hashListBuilder.Append(StringTable.o7oUlc1uaB(3348) + fileHashes[0]);
					for (int index = 1; index < fileHashes.Count; index++) {
						hashListBuilder.Append(itemSeparator + fileHashes[index]);
					}
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(3358), hashListBuilder.ToString(), null, false);
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(3426), contentHash, null, false);
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(3440), StringTable.o7oUlc1uaB(3460), null, false);
					// Content hash, signatures, both ids and the unit name are formatted into one
					// message, which the CA encrypts and stores as a single node.
					string format = StringTable.o7oUlc1uaB(742416);
					object[] formatArgs = new object[5];
					formatArgs[0] = contentHash;
					formatArgs[1] = signatures;
					formatArgs[2] = primaryId;
					formatArgs[3] = secondaryId;
					formatArgs[4] = certUnitName;
					string strMessage = string.Format(format, formatArgs);
					string encryptedMessage = ca.EncryptStr(StringTable.o7oUlc1uaB(3508), strMessage);
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(3540), encryptedMessage, null, true);
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(3558), trailerValueA, null, true);
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(3578), trailerValueB, null, true);
					hashInput = timestamp + trailerValueA + trailerValueB;
					string trailerHash = ComFunction.HashString(hashInput, Encoding.UTF8, hashMode);
					fileHelper.WriteXMLNode(StringTable.o7oUlc1uaB(3604), trailerHash, null, false);
					fileHelper.WriteFileStr(StringTable.o7oUlc1uaB(3638));
					// The target is closed before verification because DecryptFile reopens it by
					// path. A second Close in the finally block does nothing on an already closed
					// stream.
					outputStream.Flush();
					outputStream.Close();
					ComFunction.ShowLog(StringTable.o7oUlc1uaB(742926) + (DateTime.Now - startTime).TotalSeconds + StringTable.o7oUlc1uaB(742982));
					ComFunction.ShowLog(StringTable.o7oUlc1uaB(742534));
					CABase.UpdateProgressBar(string.Format(StringTable.o7oUlc1uaB(742576), sourceCount), new decimal(96));
					// Verification is skipped only when the algorithm's numeric value is 0; a
					// mismatch returns an error after the file is already complete on disk.
					if ((int)algorithm != 0) {
						string decryptedHash = "";
						// A single source in a single target is checked with index -1. Otherwise
						// each entry is checked by its index relative to this target's first
						// source, so in pairing mode every target checks index 0.
						if ((int)pairingMode == 0 && sourceCount == 1) {
							decryptedHash = ca.DecryptFile(targetPaths[targetIndex], sessionKeys[0], algorithm, -1, fileHashes.Count);
							if (!decryptedHash.Equals(fileHashes[0])) {
								return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.YChvTanInG, string.Format(StringTable.o7oUlc1uaB(742622), decryptedHash, fileHashes));
							}
							ComFunction.ShowLog(string.Format(StringTable.o7oUlc1uaB(742682), decryptedHash));
						} else {
							for (int checkIndex = firstSource; checkIndex < endSource; checkIndex++) {
								ComFunction.ShowLog(string.Format(StringTable.o7oUlc1uaB(742726), checkIndex + 1));
								decryptedHash = ca.DecryptFile(targetPaths[targetIndex], sessionKeys[checkIndex - firstSource], algorithm, checkIndex - firstSource, fileHashes.Count);
								if (!decryptedHash.Equals(fileHashes[checkIndex - firstSource])) {
									return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.YChvTanInG, string.Format(StringTable.o7oUlc1uaB(742622), decryptedHash, fileHashes));
								}
								ComFunction.ShowLog(string.Format(StringTable.o7oUlc1uaB(742682), decryptedHash));
							}
						}
					}
				}
				// Reached only after every target is written and verified; the bar is set to 100
				// once, at the end.
				CABase.UpdateProgressBar(StringTable.o7oUlc1uaB(742752), new decimal(100));
				return RtnMsg.Good;
			} catch (Exception ex) {
				// Logs the stack trace and message, then returns them to the caller as an error
				// result instead of rethrowing.
				ComFunction.ShowLog(CABase.LogLevel.Error, StringTable.o7oUlc1uaB(4358) + ex.StackTrace + StringTable.o7oUlc1uaB(1788) + ex.Message);
				return RtnMsg.Error(iYVyAViewnHcEuq7sXR.T4EO5fiO8m1lF8L8w2j.LF2vBMcZSb, StringTable.o7oUlc1uaB(742768) + ex.Message);
			} finally {
				// Closes the open target after an early return or an exception; after a normal
				// run, it closes the last target a second time, which has no effect.
				if (outputStream != null) {
					outputStream.Close();
				}
			}
		}

		/// <summary>
		/// In pairing mode, each target holds one entry, so no separator follows it. Otherwise
		/// every entry but the last gets one: with sourceCount 3, indices 0 and 1 return true and
		/// index 2 returns false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool NeedsSeparator(int sourceCount, AlvorioCAType.EXOWGeixuiA4Tg5swpN pairingMode, int sourceIndex) {
			if ((AlvorioCAType.EXOWGeixuiA4Tg5swpN)1 == pairingMode) {
				return false;
			}
			return sourceIndex < sourceCount - 1;
		}

		/// <summary>
		/// Calls WarmupTrigger.Touch on every construction; no instance state is set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SignedFileCreator() {
			WarmupTrigger.Touch();
		}
	}
}
