/*
 * Packages one or more source files into a single output file. For each file it creates a random
 * session key and protects that key according to the isPseudoDetach mode, using the certificate
 * helpers. It then encrypts the file through the Windows CryptoAPI with a key derived from that
 * session key. The output receives the Base64 ciphertext, per-file signatures, certificate data,
 * the protected keys and several hashes, while a cipher-only side file is written in parallel,
 * hashed and deleted. Finally the output is decrypted back with DecryptFileEx and each recovered
 * file is checked with FileVerify, and only a full pass returns the string-table success text.
 */
using System;
using System.IO;
using System.Management;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Windows.Forms;
using log4net;
using log4net.Core;
using Microsoft.Win32;

namespace CaContracts
{
	internal abstract partial class TbFileBuilder : NorvoBex.CABase
	{
		/// <summary>
		/// Returns string-table text: the success entry after a verified round trip, a specific
		/// error entry for several early checks, and the generic failure entry for everything else.
		/// NoInlining keeps this method as its own frame in stack traces.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string CreateLastTBFile_HB(string inputfile, int inputcnt, string outputfile, string sn, string cert, int isPseudoDetach, short bAttach, string platemd5, string platesn, string companyCode, string contract, string appSn2, string themeInfo, string extendedParas)
		{
			// Any exception not handled by an inner catch lands in the outer catch and ends with
			// the generic failure return at the bottom.
			try
			{
				ShowLog(StringResources.StringTable.GetString2(83208));
				ShowLog(StringResources.StringTable.GetString2(83288));
				// Scratch string reused for log lines and for each hash value written to the
				// output.
				string text;
				// These three are reassigned on every per-file iteration, so the values from the
				// last file are the ones written to the output sections.
				string certContext = "";
				string certSn = "";
				string certSerial = "";
				if (string.IsNullOrEmpty(inputfile) || string.IsNullOrEmpty(outputfile))
				{
					return StringResources.StringTable.GetString2(89092);
				}
				ShowLog(StringResources.StringTable.GetString2(83346));
				// bAttach must be 0 or 1 because it is passed unchanged to SignFileWithSha1 and
				// FileVerify.
				if (bAttach > 1 || bAttach < 0)
				{
					return StringResources.StringTable.GetString2(89108);
				}
				if (!File.Exists(cert))
				{
					ShowLog(StringResources.StringTable.GetString2(87286));
					return StringResources.StringTable.GetString2(89124);
				}
				// The certificate file's text, with two string-table markers removed, is kept as
				// certinfo and written verbatim into its own output section later.
				string certinfo = File.ReadAllText(cert).Replace(StringResources.StringTable.GetString2(82702), "").Replace(StringResources.StringTable.GetString2(82760), "");
				// The usability check applies only to modes other than 0 and 1, so modes -1, 2 and
				// 3 (and any other value) must pass it.
				if (isPseudoDetach != 0 && isPseudoDetach != 1 && !this.IsCertificateUsable(certinfo))
				{
					return StringResources.StringTable.GetString2(69826);
				}
				// Splits inputfile on SPLITSTR_FILE_MULTI into exactly inputcnt paths. A separator
				// at position 0 is not treated as a split, and once the separators run out every
				// remaining slot repeats the leftover text: "A<sep>B" with inputcnt 3 gives A, B,
				// B.
				string[] srcFiles = new string[inputcnt];
				string remaining = inputfile;
				for (int i = 0; i < inputcnt; i++)
				{
					int pos = remaining.IndexOf(NorvoBex.ComFunction.SPLITSTR_FILE_MULTI);
					if (pos > 0)
					{
						srcFiles[i] = remaining.Substring(0, pos);
						remaining = remaining.Substring(pos + NorvoBex.ComFunction.SPLITSTR_FILE_MULTI.Length);
					}
					else
					{
						srcFiles[i] = remaining;
					}
				}
				// The sn parts are split the same way and pair with srcFiles by index; each part
				// seeds that file's 3DES key, and an empty part aborts the run.
				string[] snParts = new string[inputcnt];
				string remainingSn = sn;
				for (int i = 0; i < inputcnt; i++)
				{
					int pos = remainingSn.IndexOf(NorvoBex.ComFunction.SPLITSTR_FILE_MULTI);
					if (pos > 0)
					{
						snParts[i] = remainingSn.Substring(0, pos);
						remainingSn = remainingSn.Substring(pos + NorvoBex.ComFunction.SPLITSTR_FILE_MULTI.Length);
					}
					else
					{
						snParts[i] = remainingSn;
					}
				}
				// With inputcnt 0, srcFiles[0] throws here, and the outer catch turns that into
				// the generic failure.
				ShowLog(StringResources.StringTable.GetString2(87326) + srcFiles[0] + StringResources.StringTable.GetString2(87354) + (inputcnt > 1 ? srcFiles[1] : ""));
				string[] sessionKeys = new string[inputcnt];
				string[] encryptedKeys = new string[inputcnt];
				string sessionKey = "";
				string fileKey = "";
				ShowLog(StringResources.StringTable.GetString2(83464));
				// Cached certificate path under the application folder; it is deleted on every
				// iteration and compared with certContext at the end for modes 2 and 3.
				string certCachePath = Application.StartupPath + StringResources.StringTable.GetString2(83610);
				for (int i = 0; i < inputcnt; i++)
				{
					// The session key joins four fresh GUID strings, each with one string-table
					// fragment removed, so every file gets its own key.
					sessionKey = Guid.NewGuid().ToString().Replace(StringResources.StringTable.GetString2(68788), "") + Guid.NewGuid().ToString().Replace(StringResources.StringTable.GetString2(68788), "") + Guid.NewGuid().ToString().Replace(StringResources.StringTable.GetString2(68788), "") + Guid.NewGuid().ToString().Replace(StringResources.StringTable.GetString2(68788), "");
					try
					{
						if (!string.IsNullOrEmpty(snParts[i]))
						{
							// fileKey is the MD5 text of the sn part with its first and last
							// characters swapped. A digest starting with '3' and ending with 'c'
							// becomes one starting with 'c' and ending with '3'. Only mode 2 uses
							// it.
							fileKey = NorvoBex.ComFunction.GetMD5(snParts[i]);
							char[] digestChars = fileKey.ToCharArray();
							char[] swappedChars = new char[digestChars.Length];
							for (int j = 0; j < digestChars.Length; j++)
							{
								if (j == 0)
								{
									swappedChars[j] = digestChars[digestChars.Length - 1];
								}
								else if (j == Convert.ToInt32(digestChars.Length) - 1)
								{
									swappedChars[j] = digestChars[0];
								}
								else
								{
									swappedChars[j] = digestChars[j];
								}
							}
							fileKey = new string(swappedChars);
						}
						else
						{
							// An empty sn part means no fileKey can be made, so the whole run
							// stops.
							ShowLog(StringResources.StringTable.GetString2(88966));
							return StringResources.StringTable.GetString2(69826);
						}
					}
					catch (Exception ex)
					{
						ShowLog(StringResources.StringTable.GetString2(88994) + ex.ToString());
						return StringResources.StringTable.GetString2(69826);
					}
					NorvoBex.CABase.UpdateProgressBar(StringResources.StringTable.GetString2(83542), 5m);
					ShowLog(StringResources.StringTable.GetString2(83562));
					string encryptedKey = "";
					// The cast keeps only the low 16 bits; the mode values -1 to 3 pass through
					// unchanged.
					isPseudoDetach = (short)isPseudoDetach;
					try
					{
						// Removing the cache file before the certificate helpers run means any
						// file found there at the end was produced after the last deletion.
						if (File.Exists(certCachePath))
						{
							File.Delete(certCachePath);
						}
					}
					catch (Exception)
					{
						ShowLog(StringResources.StringTable.GetString2(83676));
						return StringResources.StringTable.GetString2(69826);
					}
					// certContext comes from GetCertEncrypt and certSn from GetCertConext.
					// certContent is certContext passed through GeneralEncryTBRCer, and the modes
					// use it as the key-wrapping certificate.
					certContext = this.GetCertEncrypt();
					string certContent = this.GeneralEncryTBRCer(certContext);
					certSn = this.GetCertConext();
					ShowLog(StringResources.StringTable.GetString2(83752) + certSn);
					string certificateInfo = this.GetCertContent(certSn, NorvoBex.AlvorioCAType.X509Struct.SERIALNUMBER);
					certSerial = this.GetCertSN();
					// When required, the serial read from certSn must equal GetCertSN's value,
					// ignoring case and one string-table fragment.
					if (this.IsNeedCheckGetCertSN() && certificateInfo.Replace(StringResources.StringTable.GetString2(80896), "").ToUpper() != certSerial.Replace(StringResources.StringTable.GetString2(80896), "").ToUpper())
					{
						ShowLog(StringResources.StringTable.GetString2(83776) + certificateInfo + StringResources.StringTable.GetString2(83816) + certSerial);
						return StringResources.StringTable.GetString2(69826);
					}
					// Every mode except -1 also requires certContext and certSn to have the same
					// non-empty subject.
					if (isPseudoDetach != -1)
					{
						string certificateInfo2 = this.GetCertContent(certContext, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
						string certificateInfo3 = this.GetCertContent(certSn, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
						if (string.IsNullOrEmpty(certificateInfo2))
						{
							ShowLog(StringResources.StringTable.GetString2(83878));
							return StringResources.StringTable.GetString2(69826);
						}
						if (string.IsNullOrEmpty(certificateInfo3))
						{
							ShowLog(StringResources.StringTable.GetString2(83954));
							return StringResources.StringTable.GetString2(69826);
						}
						if (certificateInfo2 != certificateInfo3)
						{
							ShowLog(StringResources.StringTable.GetString2(84030) + certificateInfo2 + StringResources.StringTable.GetString2(84098) + certificateInfo3);
							return StringResources.StringTable.GetString2(69826);
						}
					}
					// Mode -1 wraps the session key once with the cert argument and fails on an
					// empty result.
					if (isPseudoDetach == -1)
					{
						ShowLog(StringResources.StringTable.GetString2(84152));
						encryptedKey = this.GetEncryptSK(sessionKey, cert);
						if (encryptedKey == "")
						{
							ShowLog(StringResources.StringTable.GetString2(84178));
							return StringResources.StringTable.GetString2(69826);
						}
					}
					else if (isPseudoDetach == 0)
					{
						// Mode 0 leaves encryptedKey empty, so that file contributes an empty
						// entry to the key list.
						ShowLog(StringResources.StringTable.GetString2(87372));
					}
					else if (isPseudoDetach == 1)
					{
						// Mode 1 wraps the session key with certContent and proves the wrap by
						// decrypting it back to the same session key.
						ShowLog(StringResources.StringTable.GetString2(87262));
						ShowLog(StringResources.StringTable.GetString2(84246) + certContext);
						if (string.IsNullOrEmpty(certContent))
						{
							ShowLog(StringResources.StringTable.GetString2(84280));
							return StringResources.StringTable.GetString2(87846);
						}
						encryptedKey = this.GetEncryptSK(sessionKey, certContent);
						ShowLog(StringResources.StringTable.GetString2(84324));
						if (this.GetDecryptSK(encryptedKey) != sessionKey)
						{
							ShowLog(StringResources.StringTable.GetString2(84366));
							return StringResources.StringTable.GetString2(89124);
						}
					}
					else if (isPseudoDetach == 2)
					{
						// Mode 2 wraps twice, first with the cert argument and then with
						// certContent. The stored value is the outer layer, a string-table
						// separator, and that outer layer 3DES-encrypted with fileKey.
						ShowLog(StringResources.StringTable.GetString2(84428));
						string firstEncrypted = encryptedKey = this.GetEncryptSK(sessionKey, cert);
						ShowLog(StringResources.StringTable.GetString2(84246) + certContext);
						if (string.IsNullOrEmpty(certContent))
						{
							ShowLog(StringResources.StringTable.GetString2(84280));
							return StringResources.StringTable.GetString2(87846);
						}
						encryptedKey = this.GetEncryptSK(encryptedKey, certContent);
						if (encryptedKey == "")
						{
							ShowLog(StringResources.StringTable.GetString2(84178));
							return StringResources.StringTable.GetString2(69826);
						}
						string desEncryptedKey = NorvoBex.ComFunction.Encrypt3DES(encryptedKey, fileKey);
						// Decrypting the outer layer must give back the first layer exactly,
						// otherwise the mode-2 error entry is returned.
						if (this.GetDecryptSK(encryptedKey) != firstEncrypted)
						{
							ShowLog(StringResources.StringTable.GetString2(84366));
							return StringResources.StringTable.GetString2(89140);
						}
						encryptedKey = encryptedKey + StringResources.StringTable.GetString2(89030) + desEncryptedKey;
					}
					else if (isPseudoDetach == 3)
					{
						// Mode 3 reverses mode 2's order. The certContent layer is made first and
						// checked by decrypting it back to the session key, then wrapped again
						// with the cert argument.
						string innerEncrypted = "";
						ShowLog(StringResources.StringTable.GetString2(84520));
						ShowLog(StringResources.StringTable.GetString2(84246) + certContext);
						if (string.IsNullOrEmpty(certContent))
						{
							ShowLog(StringResources.StringTable.GetString2(84280));
							return StringResources.StringTable.GetString2(87846);
						}
						innerEncrypted = (encryptedKey = this.GetEncryptSK(sessionKey, certContent));
						if (this.GetDecryptSK(innerEncrypted) != sessionKey)
						{
							ShowLog(StringResources.StringTable.GetString2(87390));
							return StringResources.StringTable.GetString2(89156);
						}
						encryptedKey = this.GetEncryptSK(encryptedKey, cert);
						if (encryptedKey == "")
						{
							ShowLog(StringResources.StringTable.GetString2(84178));
							return StringResources.StringTable.GetString2(69826);
						}
					}
					// Both arrays are indexed like srcFiles; any mode outside -1 to 3 stores an
					// empty encryptedKey.
					encryptedKeys[i] = encryptedKey;
					sessionKeys[i] = sessionKey;
				}
				NorvoBex.CABase.UpdateProgressBar(StringResources.StringTable.GetString2(84698), 10m);
				text = string.Format(StringResources.StringTable.GetString2(84732));
				ShowLog(text);
				// An existing output file is removed first, and failing to delete it returns its
				// own error entry.
				if (File.Exists(outputfile))
				{
					ShowLog(StringResources.StringTable.GetString2(84760));
					try
					{
						File.Delete(outputfile);
					}
					catch (Exception ex2)
					{
						ShowLog(StringResources.StringTable.GetString2(84786));
						ShowLog(StringResources.StringTable.GetString2(84798) + ex2.Message + StringResources.StringTable.GetString2(77326) + ex2.StackTrace);
						return StringResources.StringTable.GetString2(89172);
					}
				}
				// tagStream stays open through most of the method and is closed on the
				// key-derivation failure path and after the last section.
				FileStream tagStream = File.Open(outputfile, FileMode.Create, FileAccess.Write);
				ShowLog(StringResources.StringTable.GetString2(84846));
				// The output starts with two fixed string-table texts, followed by sections for
				// platemd5, platesn and the certificate serial from the last iteration.
				this.WriteUtf8Text(tagStream, StringResources.StringTable.GetString2(84862));
				this.WriteUtf8Text(tagStream, StringResources.StringTable.GetString2(84946));
				this.WriteXmlSection(tagStream, StringResources.StringTable.GetString2(85078), platemd5);
				this.WriteXmlSection(tagStream, StringResources.StringTable.GetString2(85108), platesn);
				ShowLog(StringResources.StringTable.GetString2(85132));
				this.WriteXmlSection(tagStream, StringResources.StringTable.GetString2(85168), certSerial);
				text = string.Format(StringResources.StringTable.GetString2(85200));
				ShowLog(text);
				this.WriteUtf8Text(tagStream, StringResources.StringTable.GetString2(85254));
				IntPtr hProv = IntPtr.Zero;
				ShowLog(StringResources.StringTable.GetString2(85284));
				// Tries the provider with four flag values in turn. Only if all four fail does it
				// make one last attempt with a different provider type, whose result is not
				// checked.
				if (!CryptAcquireContextW(ref hProv, null, null, AcquireFlagsPrimary, 0u) && !CryptAcquireContextW(ref hProv, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackOne) && !CryptAcquireContextW(ref hProv, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackTwo) && !CryptAcquireContextW(ref hProv, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackThree))
				{
					CryptAcquireContextW(ref hProv, null, null, FallbackProviderType, AcquireFlagsFallbackThree);
				}
				ShowLog(StringResources.StringTable.GetString2(85308));
				IntPtr hKey = IntPtr.Zero;
				IntPtr hHash = IntPtr.Zero;
				IntPtr[] fileKeys = new IntPtr[inputcnt];
				// Derives one CryptoAPI key per file by hashing that file's session key with
				// HashAlgorithmId and calling CryptDeriveKey with KeyAlgorithmId. The hash is
				// destroyed right after derivation, whether or not it succeeded.
				for (int i = 0; i < inputcnt; i++)
				{
					CryptCreateHash(hProv, HashAlgorithmId, 0u, 0u, ref hHash);
					// Each char is cast to a single byte, so only the low byte of each character
					// is hashed.
					byte[] keyBytes = new byte[sessionKey.Length];
					for (int k = 0; k < sessionKeys[i].Length; k++)
					{
						keyBytes[k] = (byte)sessionKeys[i][k];
					}
					CryptHashData(hHash, keyBytes, (uint)keyBytes.Length, 0u);
					bool keyDerived = CryptDeriveKey(hProv, KeyAlgorithmId, hHash, 0u, ref hKey);
					CryptDestroyHash(hHash);
					// On a failed derivation the provider is released and the output stream closed
					// before the generic failure is returned.
					if (!keyDerived)
					{
						if (hProv != IntPtr.Zero)
						{
							CryptReleaseContext(hProv, 0u);
						}
						tagStream.Close();
						return StringResources.StringTable.GetString2(69826);
					}
					fileKeys[i] = hKey;
				}
				// The side file receives the same Base64 ciphertext as the output, so its SHA1
				// later covers exactly the ciphertext bytes.
				string cipherPath = outputfile + StringResources.StringTable.GetString2(84834);
				FileStream cipherStream = File.Open(cipherPath, FileMode.Create, FileAccess.Write);
				for (int i = 0; i < inputcnt; i++)
				{
					// Files after the first are preceded by SPLITSTR_FILE_MULTI in both streams,
					// so the ciphertext splits the same way as the inputs.
					if (i > 0)
					{
						byte[] separatorBytes = Encoding.UTF8.GetBytes(NorvoBex.ComFunction.SPLITSTR_FILE_MULTI);
						cipherStream.Write(separatorBytes, 0, separatorBytes.Length);
						this.WriteUtf8Text(tagStream, NorvoBex.ComFunction.SPLITSTR_FILE_MULTI);
					}
					// At most 768 bytes are read into a 777-byte buffer, and 777 is passed as the
					// buffer length so the final CryptEncrypt can grow readCount with padding.
					// base64Buffer is larger to hold the encoded result.
					int blockSize = 777;
					byte[] plainBuffer = new byte[blockSize];
					byte[] base64Buffer = new byte[1200];
					int readCount = 0;
					int totalRead = 0;
					long fileLength = new FileInfo(srcFiles[i]).Length;
					NorvoBex.CABase.UpdateProgressBar(StringResources.StringTable.GetString2(85332), 20m);
					FileStream srcStream = File.Open(srcFiles[i], FileMode.Open, FileAccess.Read, FileShare.Read);
					int chunkIndex = 0;
					do
					{
						readCount = srcStream.Read(plainBuffer, 0, 768);
						// An empty source file reads 0 bytes on the first pass, so CryptEncrypt is
						// never called for it and nothing is written for that file.
						if (readCount == 0)
						{
							break;
						}
						totalRead += readCount;
						// The Final flag is set only on the chunk that brings totalRead up to
						// fileLength, which lets CryptEncrypt finish the stream.
						if (totalRead < fileLength)
						{
							CryptEncrypt(fileKeys[i], IntPtr.Zero, false, 0, plainBuffer, ref readCount, blockSize);
						}
						else
						{
							CryptEncrypt(fileKeys[i], IntPtr.Zero, true, 0, plainBuffer, ref readCount, blockSize);
						}
						// The encrypted bytes are Base64-encoded, and the returned length is the
						// count written to both streams.
						readCount = NorvoBex.ComFunction.Base64Enc(plainBuffer, base64Buffer, readCount);
						tagStream.Write(base64Buffer, 0, readCount);
						cipherStream.Write(base64Buffer, 0, readCount);
						// Maps this file's progress onto 20 to 90 percent: with half the file
						// read, 0.5 × 70 + 20 gives 55.
						decimal percent = (decimal)totalRead * 70/(decimal)fileLength +20m;
						// The bar is updated on the first chunk and then every 50 chunks, about
						// every 38,400 bytes at 768 bytes per read. Splitting on '.' drops the
						// decimals from the label.
						if (chunkIndex % 50 == 0)
						{
							NorvoBex.CABase.UpdateProgressBar(StringResources.StringTable.GetString2(85368) + percent.ToString().Split(new char[]
							{
								'.'
							})[0] + StringResources.StringTable.GetString2(85406), percent);
						}
						chunkIndex++;
					}
					while (totalRead < fileLength);
					srcStream.Close();
				}
				cipherStream.Close();
				// Only the handle left in hKey is destroyed here, followed by the provider
				// context.
				if (hKey != IntPtr.Zero)
				{
					CryptDestroyKey(hKey);
				}
				if (hProv != IntPtr.Zero)
				{
					CryptReleaseContext(hProv, 0u);
				}
				// Closes the ciphertext part of the output and moves on to the signatures.
				this.WriteUtf8Text(tagStream, StringResources.StringTable.GetString2(85412));
				NorvoBex.CABase.UpdateProgressBar(StringResources.StringTable.GetString2(85448), 90m);
				text = string.Format(StringResources.StringTable.GetString2(85492));
				ShowLog(text);
				NorvoBex.CABase.UpdateProgressBar(StringResources.StringTable.GetString2(85562), 92m);
				this.WriteUtf8Text(tagStream, StringResources.StringTable.GetString2(87442));
				string[] fileSignatures = new string[inputcnt];
				string signatureList = "";
				// Each source file is signed with SignFileWithSha1 using bAttach. The signatures
				// are written to the output and joined with the separator into signatureList,
				// whose hash becomes its own section.
				for (int i = 0; i < inputcnt; i++)
				{
					if (i > 0)
					{
						signatureList += NorvoBex.ComFunction.SPLITSTR_FILE_MULTI;
						this.WriteUtf8Text(tagStream, NorvoBex.ComFunction.SPLITSTR_FILE_MULTI);
					}
					fileSignatures[i] = this.SignFileWithSha1(srcFiles[i].ToString(), bAttach);
					ShowLog(srcFiles[i].ToString());
					signatureList += fileSignatures[i];
					this.WriteUtf8Text(tagStream, fileSignatures[i]);
				}
				this.WriteUtf8Text(tagStream, StringResources.StringTable.GetString2(87488));
				this.WriteXmlSection(tagStream, StringResources.StringTable.GetString2(85672), NorvoBex.ComFunction.HashString(signatureList));
				// The certificate file text, certContext and certSn from the last iteration are
				// stored so a reader can find the certificate behind the wrapped keys.
				this.WriteXmlSection(tagStream, StringResources.StringTable.GetString2(85724), certinfo);
				this.WriteXmlSection(tagStream, StringResources.StringTable.GetString2(85766), certContext);
				this.WriteXmlSection(tagStream, StringResources.StringTable.GetString2(85808), certSn);
				this.WriteUtf8Text(tagStream, StringResources.StringTable.GetString2(87540));
				string encryptedKeyList = "";
				// The protected keys are written in file order, joined the same way as the
				// signatures, and the hash of the joined list gets its own section.
				for (int i = 0; i < inputcnt; i++)
				{
					if (i > 0)
					{
						encryptedKeyList += NorvoBex.ComFunction.SPLITSTR_FILE_MULTI;
						this.WriteUtf8Text(tagStream, NorvoBex.ComFunction.SPLITSTR_FILE_MULTI);
					}
					encryptedKeyList += encryptedKeys[i];
					this.WriteUtf8Text(tagStream, encryptedKeys[i]);
				}
				this.WriteUtf8Text(tagStream, StringResources.StringTable.GetString2(87578));
				this.WriteXmlSection(tagStream, StringResources.StringTable.GetString2(85870), NorvoBex.ComFunction.HashString(encryptedKeyList));
				this.WriteXmlSection(tagStream, StringResources.StringTable.GetString2(85914), companyCode);
				this.WriteXmlSection(tagStream, StringResources.StringTable.GetString2(85938), contract);
				string unitName = this.GetCertUnitName();
				this.WriteXmlSection(tagStream, StringResources.StringTable.GetString2(85966), unitName);
				// createTime, in a string-table format, is prefixed to the machine key, to appSn2
				// and later to extendedParas plus themeInfo before hashing. Each stored hash is
				// therefore tied to this moment.
				string createTime = DateTime.Now.ToString(StringResources.StringTable.GetString2(85986));
				this.WriteXmlSection(tagStream, StringResources.StringTable.GetString2(86028), createTime);
				text = this.GetCurrentMachineKey();
				this.WriteXmlSection(tagStream, StringResources.StringTable.GetString2(86052), text);
				text = createTime + text;
				text = NorvoBex.ComFunction.HashString(text);
				this.WriteXmlSection(tagStream, StringResources.StringTable.GetString2(86076), text);
				this.WriteXmlSection(tagStream, StringResources.StringTable.GetString2(86108), appSn2);
				text = createTime + appSn2;
				text = NorvoBex.ComFunction.HashString(text);
				this.WriteXmlSection(tagStream, StringResources.StringTable.GetString2(86126), text);
				string keyHashes = "";
				string fileHashes = "";
				// Builds two separator-joined lists: SHA1 hashes of each whole source file (read
				// fully into memory) and HashStringNew values of each session key. They are stored
				// together in one section joined by a string-table delimiter.
				for (int i = 0; i < inputcnt; i++)
				{
					ShowLog(StringResources.StringTable.GetString2(83508));
					fileHashes += NorvoBex.ComFunction.HashString(File.ReadAllBytes(srcFiles[i]), NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
					ShowLog(StringResources.StringTable.GetString2(83484));
					keyHashes += NorvoBex.ComFunction.HashStringNew(sessionKeys[i]);
					if (i + 1 < inputcnt)
					{
						fileHashes += NorvoBex.ComFunction.SPLITSTR_FILE_MULTI;
						keyHashes += NorvoBex.ComFunction.SPLITSTR_FILE_MULTI;
					}
				}
				this.WriteXmlSection(tagStream, StringResources.StringTable.GetString2(86162), keyHashes + StringResources.StringTable.GetString2(86152) + fileHashes);
				NorvoBex.CABase.UpdateProgressBar(StringResources.StringTable.GetString2(86180),94m);
				// The side file's hash is taken before the file is deleted, so only the hash stays
				// in the output.
				string cipherHash = NorvoBex.ComFunction.HashFile(cipherPath, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
				if (File.Exists(cipherPath))
				{
					File.Delete(cipherPath);
				}
				this.WriteXmlSection(tagStream, StringResources.StringTable.GetString2(86230), cipherHash);
				this.WriteXmlSection(tagStream, StringResources.StringTable.GetString2(86244), StringResources.StringTable.GetString2(86264));
				// The summary joins the cipher hash, signatures, company code, contract and unit
				// name with a string-table delimiter. It is stored only in encrypted form through
				// EncryptStr.
				string summary = cipherHash + StringResources.StringTable.GetString2(68794) + signatureList + StringResources.StringTable.GetString2(68794) + companyCode + StringResources.StringTable.GetString2(68794) + contract + StringResources.StringTable.GetString2(68794) + unitName + StringResources.StringTable.GetString2(86272);
				this.WriteXmlSection(tagStream, StringResources.StringTable.GetString2(86338), this.EncryptStr(StringResources.StringTable.GetString2(86306), summary));
				this.WriteXmlSection(tagStream, StringResources.StringTable.GetString2(86356), extendedParas);
				this.WriteXmlSection(tagStream, StringResources.StringTable.GetString2(86376), themeInfo);
				text = createTime + extendedParas + themeInfo;
				text = NorvoBex.ComFunction.HashString(text);
				this.WriteXmlSection(tagStream, StringResources.StringTable.GetString2(86402), text);
				this.WriteUtf8Text(tagStream, StringResources.StringTable.GetString2(86436));
				// The output must be flushed and closed here because DecryptFileEx reads it back
				// below.
				tagStream.Flush();
				tagStream.Close();
				ShowLog(StringResources.StringTable.GetString2(86458));
				NorvoBex.CABase.UpdateProgressBar(StringResources.StringTable.GetString2(86494), 95m);
				text = string.Format(StringResources.StringTable.GetString2(86538));
				ShowLog(text);
				// For modes 2 and 3, a certificate cache file that differs from certContext fails
				// the run; a missing cache file is only logged.
				if (isPseudoDetach == 2 || isPseudoDetach == 3)
				{
					try
					{
						ShowLog(StringResources.StringTable.GetString2(86568) + certCachePath);
						if (File.Exists(certCachePath))
						{
							ShowLog(StringResources.StringTable.GetString2(86582));
							string savedCert = File.ReadAllText(certCachePath);
							if (certContext != savedCert)
							{
								ShowLog(StringResources.StringTable.GetString2(86608));
								ShowLog(StringResources.StringTable.GetString2(86646) + savedCert);
								ShowLog(StringResources.StringTable.GetString2(86674) + certContext);
								return StringResources.StringTable.GetString2(89188);
							}
						}
						else
						{
							ShowLog(StringResources.StringTable.GetString2(86722));
						}
					}
					catch (Exception ex4)
					{
						ShowLog(StringResources.StringTable.GetString2(86750));
						ShowLog(StringResources.StringTable.GetString2(86760) + ex4.Message + StringResources.StringTable.GetString2(77326) + ex4.StackTrace);
						return StringResources.StringTable.GetString2(89204);
					}
				}

				NorvoBex.CABase.UpdateProgressBar(StringResources.StringTable.GetString2(86836), 100m);
				ShowLog(StringResources.StringTable.GetString2(86890));
				string[] decryptedFiles = new string[inputcnt];
				string decryptedList = "";
				string sessionKeyList = "";
				// Recovered files are named outputfile plus the index plus a string-table suffix,
				// so file 0 of "out" becomes "out0" followed by that suffix. Paths and session
				// keys are joined with the separator for DecryptFileEx.
				for (int i = 0; i < inputcnt; i++)
				{
					string decryptedPath = outputfile + i.ToString() + StringResources.StringTable.GetString2(86910);
					decryptedFiles[i] = decryptedPath;
					decryptedList += decryptedPath;
					sessionKeyList += sessionKeys[i];
					if (i != inputcnt - 1)
					{
						decryptedList += NorvoBex.ComFunction.SPLITSTR_FILE_MULTI;
						sessionKeyList += NorvoBex.ComFunction.SPLITSTR_FILE_MULTI;
					}
				}
				ShowLog(StringResources.StringTable.GetString2(87622) + outputfile + StringResources.StringTable.GetString2(87656) + decryptedList + StringResources.StringTable.GetString2(87690) + inputcnt.ToString());
				// The round trip decrypts the just-written output with the plain session keys.
				if (this.DecryptFileEx(outputfile, decryptedList, sessionKeyList, inputcnt, null))
				{
					ShowLog(StringResources.StringTable.GetString2(86922));
					string verifyResult = "";
					bool allVerified = true;
					for (int i = 0; i < inputcnt; i++)
					{
						// Each recovered file is verified against certSn and its own signature; it
						// is deleted on success, while files that fail verification stay on disk.
						verifyResult = this.FileVerify(decryptedFiles[i], certSn, fileSignatures[i].ToString(), bAttach, null, 0, 1);
						if (verifyResult == StringResources.StringTable.GetString2(11324))
						{
							File.Delete(decryptedFiles[i]);
						}
						else
						{
							allVerified = false;
						}
					}
					// allVerified covers every file, and verifyResult holds the last file's
					// result, so both must report success.
					if (allVerified && verifyResult == StringResources.StringTable.GetString2(11324))
					{
						text = string.Format(StringResources.StringTable.GetString2(87742));
						ShowLog(text);
						return StringResources.StringTable.GetString2(11324);
					}
				}
				// Reached when decryption or any verification fails; the generic failure is
				// returned below and the output file is left in place.
				ShowLog(StringResources.StringTable.GetString2(84798));
			}
			catch (Exception ex3)
			{
				// Logs the stack trace and exception text; the method then returns the generic
				// failure.
				ShowLog(StringResources.StringTable.GetString2(86994) + ex3.StackTrace + StringResources.StringTable.GetString2(77326) + ex3.ToString());
			}
			return StringResources.StringTable.GetString2(69826);
		}
	}
}
