/*
 * Builds an encrypted, signed output file from a plaintext source file. It first validates the
 * arguments and certificates, then makes a random session key and wraps that key under one or two
 * certificates according to encryptMode. The source is encrypted block by block through the
 * Windows CryptoAPI, and the Base64 ciphertext is written between XML-style sections holding
 * headers, the signature, certificates, hashes and metadata. A second copy of the ciphertext goes
 * to a temporary file so that its hash can be bound into the wrapped-key block, after which that
 * file is deleted. Success is reported only after the finished file is decrypted with the session
 * key and verified against the signature.
 */
using System.Windows.Forms;
using System.Security.Cryptography;
#pragma warning disable 1591

using System;
using System.Runtime;
using System.Runtime.InteropServices;
using System.IO;

namespace CaContracts
{
	internal abstract partial class TbFileBuilder : NorvoBex.CABase
	{
		/// <summary>
		/// encryptMode picks how the session key is wrapped: -1 uses encryptCertFile alone, 0 hands
		/// the whole job to CreateLastTBFileNoEnCryt, 1 uses the path from GeneralEncryTBRCer, 2
		/// uses encryptCertFile and then that path, and 3 uses the path and then encryptCertFile.
		/// The result is a status string, and success is the same GetString2(11324) value that
		/// FileVerify returns.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string CreateLastTBFileZJS(string sourceFile, string targetFile, string encryptCertFile, string signCertFile, int encryptMode, short signMode, string headerA, string headerB, string projectCode, string sectionCode, string clientTag, string extraA, string extraB)
		{
			// Any exception that the inner handlers do not catch lands in the outer catch and ends
			// with the generic failure string at the bottom.
			try
			{
				ShowLog(StringTable.StringTable.GetString2(83208));
				ShowLog(StringTable.StringTable.GetString2(83288));
				ShowLog(StringTable.StringTable.GetString2(83312) + sourceFile);
				
				string message;
				string encryptCert = "";
				string signCert = "";
				
				// Both paths are checked before anything touches the file system, so a missing
				// path returns at once.
				if(string.IsNullOrEmpty(sourceFile) || string.IsNullOrEmpty(targetFile))
				{
					return StringTable.StringTable.GetString2(83330);
				}
				
				ShowLog(StringTable.StringTable.GetString2(83346));
                
				// Only 0 and 1 are accepted, because signMode is later passed to SignFileWithSha1
				// and FileVerify.
				if(signMode < 0 || signMode > 1)
				{
					return StringTable.StringTable.GetString2(83380);
				}
				
				if(string.IsNullOrEmpty(encryptCertFile))
				{
					ShowLog(StringTable.StringTable.GetString2(83396));
					return StringTable.StringTable.GetString2(83432);
				}
				
				if(string.IsNullOrEmpty(signCertFile))
				{
					ShowLog(StringTable.StringTable.GetString2(87228));
					return StringTable.StringTable.GetString2(87084);
				}
				
				// Four table strings are stripped from the certificate text. The stripped text is
				// checked here and is also embedded in the output later. The usability check
				// applies only for modes other than 0 and 1, such as -1, 2 and 3.
				string encryptCertText = File.ReadAllText(encryptCertFile).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(80340), "").Replace(StringTable.StringTable.GetString2(80346), "");
				
				if(encryptMode != 0 && encryptMode != 1 && !IsCertificateUsable(encryptCertText))
				{
					return StringTable.StringTable.GetString2(83448);
				}
				
				// The same certificate text is read and checked a second time, and a failure here
				// returns a different error string from the one above.
				string encryptCertTextCheck = File.ReadAllText(encryptCertFile).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(80340), "").Replace(StringTable.StringTable.GetString2(80346), "");
				
				if(encryptMode != 0 && encryptMode != 1 && !IsCertificateUsable(encryptCertTextCheck))
				{
					return StringTable.StringTable.GetString2(87102);
				}
				
				ShowLog(StringTable.StringTable.GetString2(83464));
				
				// The session key joins four fresh GUID strings, each with a table string removed.
				// It feeds the CryptoAPI key derivation, it is what gets wrapped into
				// encryptedKey, and it is passed to DecryptFile for the final self-test.
				string sessionKey = Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "") + Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "") + Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "") + Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "");
				ShowLog(StringTable.StringTable.GetString2(83484));
				
				string sessionKeyHash = NorvoBex.ComFunction.HashStringNew(sessionKey);
				
				ShowLog(StringTable.StringTable.GetString2(83508));
				
				// A SHA1 of the plaintext source, used in the hash-pair section and inside the
				// verify block.
				FileStream sourceStream = new FileStream(sourceFile, FileMode.Open, FileAccess.Read);
				string sourceHash = NorvoBex.ComFunction.Hash(sourceStream, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
				sourceStream.Close();
				
				UpdateProgressBar(StringTable.StringTable.GetString2(83542), 5);
				
				ShowLog(StringTable.StringTable.GetString2(83562));
				
				string encryptedKey = "";
				
				encryptMode = (short)encryptMode;
				
				ShowLog(StringTable.StringTable.GetString2(83584) + encryptMode.ToString());
				
				// The marker file is cleared before the certificates are fetched. In modes 2 and
				// 3, if it exists again after the build, its content must equal encryptCert. If it
				// cannot be deleted, the build stops here.
				string certMarkerPath = Application.StartupPath + StringTable.StringTable.GetString2(83610);
				
				try
				{
					if(File.Exists(certMarkerPath))
					{
						File.Delete(certMarkerPath);
					}
				}
				catch (Exception)
				{
					ShowLog(StringTable.StringTable.GetString2(83676));
					
					return StringTable.StringTable.GetString2(83736);
				}
				
				// An empty encryptCertPath is tolerated here and rejected only inside modes 1 to
				// 3, which wrap the key with it.
				encryptCert = GetCertEncrypt();
				string encryptCertPath = GeneralEncryTBRCer(encryptCert);
				signCert = GetCertConext();
				
				ShowLog(StringTable.StringTable.GetString2(83752) + signCert);
				
				string signCertSerial = GetCertContent(signCert, NorvoBex.AlvorioCAType.X509Struct.SERIALNUMBER);
				string currentCertSerial = GetCertSN();
				
				// The serials are compared case-insensitively with a table string removed from
				// each, and only when IsNeedCheckGetCertSN returns true.
				if(IsNeedCheckGetCertSN() && signCertSerial.Replace(StringTable.StringTable.GetString2(80896), "").ToUpper() != currentCertSerial.Replace(StringTable.StringTable.GetString2(80896), "").ToUpper())
				{
					ShowLog(StringTable.StringTable.GetString2(83776) + signCertSerial + StringTable.StringTable.GetString2(83816) + currentCertSerial);
					return StringTable.StringTable.GetString2(83862);
				}
				
				// For every mode except -1, both certificates must have a subject and the two
				// subjects must match exactly.
				if(encryptMode != -1)
				{
					string encryptSubject = GetCertContent(encryptCert, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
					string signSubject = GetCertContent(signCert, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
					
					if(string.IsNullOrEmpty(encryptSubject))
					{
						ShowLog(StringTable.StringTable.GetString2(83878));
						
						return StringTable.StringTable.GetString2(83938);
					}
					
					if(string.IsNullOrEmpty(signSubject))
					{
						ShowLog(StringTable.StringTable.GetString2(83954));
						return StringTable.StringTable.GetString2(84014);
					}
					
					if(encryptSubject != signSubject)
					{
						ShowLog(StringTable.StringTable.GetString2(84030) + encryptSubject + StringTable.StringTable.GetString2(84098) + signSubject);
						return StringTable.StringTable.GetString2(84136);
					}
				}
				
				if(encryptMode == -1)
				{
					ShowLog(StringTable.StringTable.GetString2(84152));
					encryptedKey = GetEncryptSK(sessionKey, encryptCertFile);
					
					if(string.IsNullOrEmpty(encryptedKey))
					{
						ShowLog(StringTable.StringTable.GetString2(84178));
						return StringTable.StringTable.GetString2(84204);
					}
				}
				else if(encryptMode == 0)
				{
					return CreateLastTBFileNoEnCryt(sourceFile, targetFile, encryptCertFile, signMode, headerA, headerB, projectCode, sectionCode, clientTag, extraB, extraA);
				}
				else if(encryptMode == 1)
				{
					ShowLog(StringTable.StringTable.GetString2(87262));
					
					ShowLog(StringTable.StringTable.GetString2(84246) + encryptCert);
					
					if(string.IsNullOrEmpty(encryptCertPath))
					{
						ShowLog(StringTable.StringTable.GetString2(84280));
						return StringTable.StringTable.GetString2(84308);
					}
					
					encryptedKey = GetEncryptSK(sessionKey, encryptCertPath);
					
					ShowLog(StringTable.StringTable.GetString2(84324));
					
					// Round trip: unwrapping must give back the exact session key, or nothing is
					// written.
					if(GetDecryptSK(encryptedKey) != sessionKey)
					{
						ShowLog(StringTable.StringTable.GetString2(84366));
						return StringTable.StringTable.GetString2(84412);
					}
				}
				else if(encryptMode == 2)
				{
					ShowLog(StringTable.StringTable.GetString2(84428));
					
					// In mode 2 the inner layer comes from encryptCertFile and the outer layer
					// from encryptCertPath. GetDecryptSK removes only the outer layer, so its
					// result is compared with firstEncryptedKey rather than with the session key.
					string firstEncryptedKey = encryptedKey = GetEncryptSK(sessionKey, encryptCertFile);
					
					ShowLog(StringTable.StringTable.GetString2(84246) + encryptCert);
					
					if(string.IsNullOrEmpty(encryptCertPath))
					{
						ShowLog(StringTable.StringTable.GetString2(84280));
						return StringTable.StringTable.GetString2(84308);
					}
					
					encryptedKey = GetEncryptSK(encryptedKey, encryptCertPath);
					if(string.IsNullOrEmpty(encryptedKey))
					{
						ShowLog(StringTable.StringTable.GetString2(84178));
						return StringTable.StringTable.GetString2(84204);
					}
					
					ShowLog(StringTable.StringTable.GetString2(84476));
					
					if(GetDecryptSK(encryptedKey) != firstEncryptedKey)
					{
						ShowLog(StringTable.StringTable.GetString2(84366));
						return StringTable.StringTable.GetString2(84412);
					}
				}
				else if(encryptMode == 3)
				{
					// Mode 3 reverses mode 2. The inner layer from encryptCertPath is round-trip
					// checked against the session key, and the outer layer from encryptCertFile is
					// only checked for being empty.
					string innerEncryptedKey = "";
					ShowLog(StringTable.StringTable.GetString2(84520));
					
					ShowLog(StringTable.StringTable.GetString2(84246) + encryptCert);
					
					if(string.IsNullOrEmpty(encryptCertPath))
					{
						ShowLog(StringTable.StringTable.GetString2(84280));
						return StringTable.StringTable.GetString2(84308);
					}
					
					innerEncryptedKey = encryptedKey = GetEncryptSK(sessionKey, encryptCertPath);
					
					ShowLog(StringTable.StringTable.GetString2(84568));
					
					if(GetDecryptSK(innerEncryptedKey) != sessionKey)
					{
						ShowLog(StringTable.StringTable.GetString2(84618));
						return StringTable.StringTable.GetString2(84412);
					}
					
					encryptedKey = GetEncryptSK(encryptedKey, encryptCertFile);
					if(string.IsNullOrEmpty(encryptedKey))
					{
						ShowLog(StringTable.StringTable.GetString2(84178));
						return StringTable.StringTable.GetString2(84204);
					}
				}
				
				UpdateProgressBar(StringTable.StringTable.GetString2(84698), 10);
				
				message = string.Format(StringTable.StringTable.GetString2(84732));
				ShowLog(message);
				// An existing target is removed first, and if that fails the method returns before
				// writing anything.
				if(File.Exists(targetFile))
				{
					ShowLog(StringTable.StringTable.GetString2(84760));
					
					try
					{
						File.Delete(targetFile);
					}
					catch (Exception ex)
					{
						ShowLog(StringTable.StringTable.GetString2(84786));
						ShowLog(StringTable.StringTable.GetString2(84798) + ex.Message + StringTable.StringTable.GetString2(77326) + ex.StackTrace);
						return StringTable.StringTable.GetString2(84818);
					}
				}
				
				// The temporary file gets the same Base64 blocks as the output so that the
				// ciphertext alone can be hashed later.
				string tempDataPath = targetFile + StringTable.StringTable.GetString2(84834);
				FileStream outputStream = File.Open(targetFile, FileMode.Create, FileAccess.Write);
				FileStream tempDataStream = File.Open(tempDataPath, FileMode.Create, FileAccess.Write);
				
				ShowLog(StringTable.StringTable.GetString2(84846));
				
				// Fixed opening text comes first, then sections for headerA, headerB and the
				// current certificate serial, then the text that opens the ciphertext.
				WriteUtf8Text(outputStream, StringTable.StringTable.GetString2(84862));
				WriteUtf8Text(outputStream, StringTable.StringTable.GetString2(84946));
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85078), headerA);
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85108), headerB);
				ShowLog(StringTable.StringTable.GetString2(85132));
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85168), currentCertSerial);
				
				message = string.Format(StringTable.StringTable.GetString2(85200));
				ShowLog(message);
				WriteUtf8Text(outputStream, StringTable.StringTable.GetString2(85254));
				
				nint provider = System.IntPtr.Zero;
				
				ShowLog(StringTable.StringTable.GetString2(85284));
				// The primary provider type is tried with flags 0 and then with three fallback
				// flag values, stopping at the first success. If all four attempts fail, one last
				// attempt uses FallbackProviderType.
				if(!CryptAcquireContextW(ref provider, null, null, AcquireFlagsPrimary, 0) 
					&& !CryptAcquireContextW(ref provider, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackOne)
					&& !CryptAcquireContextW(ref provider, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackTwo)
					&& !CryptAcquireContextW(ref provider, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackThree)
					)
				{
					CryptAcquireContextW(ref provider, null, null, FallbackProviderType, AcquireFlagsFallbackThree);
				}
				
				ShowLog(StringTable.StringTable.GetString2(85308));
				
				nint hash = System.IntPtr.Zero;
				nint key = System.IntPtr.Zero;
				CryptCreateHash(provider, HashAlgorithmId, 0, 0, ref hash);
				
				// Each session-key character is cut down to one byte in a 128-byte buffer, and all
				// 128 bytes are hashed, so any unused tail is zeros. A key longer than 128
				// characters would overflow the buffer and end in the outer catch.
				byte[] keyBytes = new byte[128];
				for(int index = 0; index < sessionKey.Length; index++)
				{
					keyBytes[index] = (byte)sessionKey[index];
				}
				CryptHashData(hash, keyBytes, (uint)keyBytes.Length, 0);
				// The hash is destroyed once the key exists. DecryptFile must repeat this same
				// derivation from sessionKey to read the data back.
				CryptDeriveKey(provider, KeyAlgorithmId, hash, 0, ref key);
				CryptDestroyHash(hash);
				// The key handle starts at zero, so a failed context, hash or derive step leaves
				// it zero and the build is abandoned through AbandonTBFile, whose result is
				// returned.
				if (key == System.IntPtr.Zero)
				{
					return AbandonTBFile(provider, outputStream, tempDataStream, tempDataPath, targetFile, StringTable.StringTable.GetString2(69826));
				}
				
				// Each read takes at most 768 bytes (777 minus 9), leaving room for the padding
				// the final CryptEncrypt call may add. Base64 of a full 777 bytes is 259 × 4 =
				// 1036 characters, which fits in the 1200-byte encodedBuffer.
				int bufferSize = 777;
				byte[] buffer = new byte[bufferSize];
				byte[] encodedBuffer = new byte[1200];
				
				int count = 0;
				int totalRead = 0;
				long fileLength = new System.IO.FileInfo(sourceFile).Length;
				
				UpdateProgressBar(StringTable.StringTable.GetString2(85332), 20);
				
				FileStream inputStream = File.Open(sourceFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				int blockIndex = 0;
				// The final flag is true only on the block where totalRead reaches fileLength. An
				// empty source breaks out on the first read without any CryptEncrypt call.
				do
				{
					count = inputStream.Read(buffer, 0, bufferSize - 9);
					if(count == 0)
					{
						break;
					}
					
					totalRead += count;
					if(totalRead < fileLength)
					{
						CryptEncrypt(key, System.IntPtr.Zero, false, 0, buffer, ref count, bufferSize);
					}
					else
					{
						CryptEncrypt(key, System.IntPtr.Zero, true, 0, buffer, ref count, bufferSize);
					}
					count = NorvoBex.ComFunction.Base64Enc(buffer, encodedBuffer, count);
					outputStream.Write(encodedBuffer, 0, count);
					tempDataStream.Write(encodedBuffer, 0, count);
					
					// Progress maps the bytes read onto 20 to 90, so half the file gives 20 + 35 =
					// 55. The bar is updated on blocks 0, 50, 100 and so on, and the text shows
					// only the part of the number before '.'.
					decimal progress = (decimal)totalRead * 70m / fileLength + 20;
					if (blockIndex % 50 == 0)
					{
						UpdateProgressBar(StringTable.StringTable.GetString2(85368) + progress.ToString().Split('.')[0] + StringTable.StringTable.GetString2(85406), progress);
					}
					blockIndex++;
				}
				while (totalRead < fileLength);
				
				inputStream.Close();
				tempDataStream.Close();
				
				// The key and context are released here, but outputStream stays open for the
				// trailing sections.
				if(key != System.IntPtr.Zero)
				{
					CryptDestroyKey(key);
				}
				if(provider != System.IntPtr.Zero)
				{
					CryptReleaseContext(provider, 0);
				}
				
				WriteUtf8Text(outputStream, StringTable.StringTable.GetString2(85412));
				UpdateProgressBar(StringTable.StringTable.GetString2(85448), 90);
				
				message = string.Format(StringTable.StringTable.GetString2(85492));
				ShowLog(message);
				
				UpdateProgressBar(StringTable.StringTable.GetString2(85562), 92);
				
				ShowLog(StringTable.StringTable.GetString2(85608) + sourceFile);
				
				// The signature covers the plaintext source. Its hash is stored next to it, and
				// the signature itself is reused by FileVerify at the end.
				string fileSignature = SignFileWithSha1(sourceFile, signMode);
				
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85630), fileSignature);
				
				string signatureHash = NorvoBex.ComFunction.HashString(fileSignature);
				
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85672), signatureHash);
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85724), encryptCertText);
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85766), encryptCert);
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85808), signCert);
				
				// The temporary file is already closed, so its hash covers every block. The source
				// hash, the ciphertext hash and the session key are wrapped under signCertFile,
				// then appended to encryptedKey with the same separator, so the key section holds
				// both parts.
				string verifyBlock = GetEncryptSK(sourceHash + StringTable.StringTable.GetString2(82850) + NorvoBex.ComFunction.HashFile(tempDataPath, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1) + StringTable.StringTable.GetString2(82850) + sessionKey, signCertFile);
				encryptedKey = encryptedKey + StringTable.StringTable.GetString2(82850) + verifyBlock;
				
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85836), encryptedKey);
				
				string encryptedKeyHash = NorvoBex.ComFunction.HashString(encryptedKey);
				
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85870), encryptedKeyHash);
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85914), projectCode);
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85938), sectionCode);
				string unitName = GetCertUnitName();
				
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(85966), unitName);
				// The timestamp is prefixed to the machine key, to clientTag and to extraB plus
				// extraA before each is hashed, so every stored hash is tied to this build time.
				string timestamp = DateTime.Now.ToString(StringTable.StringTable.GetString2(85986));
				
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(86028), timestamp);
				
				message = GetCurrentMachineKey();
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(86052), message);
				message = timestamp + message;
				message = NorvoBex.ComFunction.HashString(message);
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(86076), message);
				
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(86108), clientTag);
				message = timestamp + clientTag;
				message = NorvoBex.ComFunction.HashString(message);
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(86126), message);
				
				string hashPair = sessionKeyHash + StringTable.StringTable.GetString2(86152) + sourceHash;
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(86162), hashPair);
				
				UpdateProgressBar(StringTable.StringTable.GetString2(86180), 94);
				
				// Hashed again, just before deletion, to give the same value that went into the
				// verify block.
				string dataHash = NorvoBex.ComFunction.HashFile(tempDataPath, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
				File.Delete(tempDataPath);
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(86230), dataHash);
				
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(86244), StringTable.StringTable.GetString2(86264));
				
				// The data hash, signature, project code, section code and unit name are joined
				// with a trailing table string, then encrypted by EncryptStr under a fixed table
				// key.
				string summary = dataHash + StringTable.StringTable.GetString2(68794) + fileSignature + StringTable.StringTable.GetString2(68794) + projectCode + StringTable.StringTable.GetString2(68794) + sectionCode + StringTable.StringTable.GetString2(68794) + unitName + StringTable.StringTable.GetString2(86272);
				string encryptedSummary = EncryptStr(StringTable.StringTable.GetString2(86306), summary);
				
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(86338), encryptedSummary);
				
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(86356), extraB);
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(86376), extraA);
				
				message = timestamp + extraB + extraA;
				message = NorvoBex.ComFunction.HashString(message);
				WriteXmlSection(outputStream, StringTable.StringTable.GetString2(86402), message);
				
				WriteUtf8Text(outputStream, StringTable.StringTable.GetString2(86436));
				
				// The output must be closed before the marker check and the self-test, which
				// reopen targetFile.
				outputStream.Flush();
				outputStream.Close();
				
				ShowLog(StringTable.StringTable.GetString2(86458));
				
				UpdateProgressBar(StringTable.StringTable.GetString2(86494), 95);
				
				message = string.Format(StringTable.StringTable.GetString2(86538));
				ShowLog(message);
				
				// Only modes 2 and 3 check the marker. A differing marker aborts the build, while
				// a missing one is only logged, and in both the abort and the error case the
				// written output stays on disk.
				if(encryptMode == 2 || encryptMode == 3)
				{
					try
					{
						ShowLog(StringTable.StringTable.GetString2(86568) + certMarkerPath);
						if(File.Exists(certMarkerPath))
						{
							
							ShowLog(StringTable.StringTable.GetString2(86582));
							string markerCert = File.ReadAllText(certMarkerPath);
							if(encryptCert != markerCert)
							{
								ShowLog(StringTable.StringTable.GetString2(86608));
								ShowLog(StringTable.StringTable.GetString2(86646) + markerCert);
								ShowLog(StringTable.StringTable.GetString2(86674) + encryptCert);
								return StringTable.StringTable.GetString2(86706);
							}
						}
						else
						{
							ShowLog(StringTable.StringTable.GetString2(86722));
						}
					}
					catch (Exception ex)
					{
						ShowLog(StringTable.StringTable.GetString2(86750));
						ShowLog(StringTable.StringTable.GetString2(86760) + ex.Message + StringTable.StringTable.GetString2(77326) + ex.StackTrace);
						return StringTable.StringTable.GetString2(86820);
					}
				}
				
				UpdateProgressBar(StringTable.StringTable.GetString2(86836), 100);
				
				ShowLog(StringTable.StringTable.GetString2(86890));
				
				// Self-test: the output is decrypted with the session key and FileVerify checks it
				// against signCert and fileSignature. The decrypted copy is deleted in every case,
				// and a failure falls through to the generic failure string.
				string decryptedPath = targetFile + StringTable.StringTable.GetString2(86910);
				if(DecryptFile(targetFile, decryptedPath, sessionKey, (string)null))
				{
					ShowLog(StringTable.StringTable.GetString2(86922));
					if(FileVerify(decryptedPath, signCert, fileSignature, signMode, null, 0, 1) == StringTable.StringTable.GetString2(11324))
					{
						File.Delete(decryptedPath);
						
						message = string.Format(StringTable.StringTable.GetString2(86964));
						ShowLog(message);
						return StringTable.StringTable.GetString2(11324);
					}
				}
				File.Delete(decryptedPath);
				ShowLog(StringTable.StringTable.GetString2(84798));
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(86994) + ex.StackTrace + StringTable.StringTable.GetString2(77326) + ex.Message);
			}
			
			return StringTable.StringTable.GetString2(69826);
		}
	}
}
