/*
 * Builds an encrypted output file from inputFile. It first validates the arguments and
 * certificates, then generates a random session key and protects that key in the way cframework
 * selects. It then writes a text document whose middle is the input, encrypted block by block with
 * CryptoAPI and Base64-encoded. Around that body, WriteXmlSection adds named sections: a signature
 * of the plaintext, hashes of the key, file and ciphertext, the certificates, the caller's
 * business fields and hashes bound to one timestamp. A temporary side file receives the same
 * encoded blocks so that the ciphertext alone can be hashed. Before reporting success, the method
 * decrypts the finished file with the session key and re-checks the signature.
 */
using System;
using System.IO;
using System.Windows.Forms;
using NorvoBex;

namespace CaContracts
{
	internal abstract partial class TbFileBuilder : CABase
	{
		/// <summary>
		/// Returns string-table entry 11324 on success and a string-table message otherwise. Mode 0
		/// hands the whole job to CreateLastTBFileNoEnCryt once the shared certificate checks pass.
		/// Exceptions are logged and end in entry 69826, the same result as a failed key derivation
		/// or a failed final verification.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string CreateLastTBFile(string inputFile, string outputFile, string activeXReference, int cframework, short iType, string content, string extensionContent, string bizBlockContent, string bizICCard, string bizContent, string operate, string piccrefnum)
		{
			try
			{
				ShowLog(StringResources.StringTable.GetString2(83208)); ShowLog(StringResources.StringTable.GetString2(83288)); ShowLog(StringResources.StringTable.GetString2(83312) + inputFile);

				string strResult;
				string strCert = "";
				string strCertSN = "";
				// Both paths must be non-empty, and nothing is created or deleted before this
				// check.
				if (string.IsNullOrEmpty(inputFile) || string.IsNullOrEmpty(outputFile))
				{
					return StringResources.StringTable.GetString2(83330);
				}
				
				// Only 0 and 1 are accepted, because iType is later passed to SignFileWithSha1 and
				// FileVerify.
				ShowLog(StringResources.StringTable.GetString2(83346)); if ((iType < 0) || (iType > 1))
				{
					return StringResources.StringTable.GetString2(83380);
				}
				
				// activeXReference is a file path. Its text is embedded in the output, and modes
				// -1, 2 and 3 pass the path itself to GetEncryptSK.
				if (!File.Exists(activeXReference))
				{
					ShowLog(StringResources.StringTable.GetString2(83396)); return StringResources.StringTable.GetString2(83432);
				}

				// Four string-table substrings are removed before the text is used. The result is
				// both checked here and written later as its own section.
				string sReference = File.ReadAllText(activeXReference).Replace(StringResources.StringTable.GetString2(82702), "").Replace(StringResources.StringTable.GetString2(82760), "").Replace(StringResources.StringTable.GetString2(80340), "").Replace(StringResources.StringTable.GetString2(80346), "");
				// IsCertificateUsable runs for every mode except 0 and 1, so it covers -1, 2, 3
				// and any other value.
				if (cframework != 0 && cframework != 1)
				{
					if (!IsCertificateUsable(sReference))
					{
						return StringResources.StringTable.GetString2(83448);
					}
				}
				
				ShowLog(StringResources.StringTable.GetString2(83464));

				// The 64 random bytes become 128 lowercase hex characters. That text is the
				// session key for the CryptoAPI key derivation, the protected key stored in the
				// file and the final test decryption.
				byte[] sessionKeyBytes = new byte[64];
				using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
				{
					rng.GetBytes(sessionKeyBytes);
				}
				System.Text.StringBuilder sessionKeyBuilder = new System.Text.StringBuilder(sessionKeyBytes.Length * 2);
				foreach (byte b in sessionKeyBytes)
				{
					sessionKeyBuilder.Append(b.ToString("x2"));
				}
				string sessionKey = sessionKeyBuilder.ToString();
				
				ShowLog(StringResources.StringTable.GetString2(83484));
				// The key hash is taken now and written near the end, joined with fileHash in the
				// hash-info section.
				string sessionKeyHash = ComFunction.HashStringNew(sessionKey);

				// fileHash covers the plaintext input in SHA1 mode, unlike encryptedHash, which
				// covers only the ciphertext body.
				ShowLog(StringResources.StringTable.GetString2(83508)); FileStream fs = new FileStream(inputFile, FileMode.Open, FileAccess.Read);
				string fileHash = ComFunction.Hash(fs, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
				fs.Close();

				UpdateProgressBar(StringResources.StringTable.GetString2(83542), 5);
				
				ShowLog(StringResources.StringTable.GetString2(83562));
				string strEncryptSK = "";
				cframework = (short)cframework;
				ShowLog(StringResources.StringTable.GetString2(83584) + cframework.ToString());
				// The certificate file under the startup folder is removed now, so the mode 2/3
				// check after writing only sees a copy written after this point. If the delete
				// fails, the method aborts.
				string strCertFile = System.Windows.Forms.Application.StartupPath + StringResources.StringTable.GetString2(83610);
				
				try
				{
					if (File.Exists(strCertFile))
					{
						File.Delete(strCertFile);
					}
				}
				catch (Exception)
				{
					ShowLog(StringResources.StringTable.GetString2(83676)); return StringResources.StringTable.GetString2(83736);
				}
				
				// strCert is written and compared against later, sAEStrCert serves as the key
				// source in modes 1 to 3, and sSignCert is used for the subject and serial checks
				// and for final verification.
				strCert = GetCertEncrypt();
				string sAEStrCert = GeneralEncryTBRCer(strCert);
				string sSignCert = GetCertConext();

				ShowLog(StringResources.StringTable.GetString2(83752) + sSignCert);
				string strCredtialNumber = GetCertContent(sSignCert, AlvorioCAType.X509Struct.SERIALNUMBER);
				
				strCertSN = GetCertSN();
				// Only runs when IsNeedCheckGetCertSN is true. Both serials have a string-table
				// substring removed and are upper-cased, so case and that separator do not cause a
				// mismatch.
				if (IsNeedCheckGetCertSN() && strCredtialNumber.Replace(StringResources.StringTable.GetString2(80896), "").ToUpper() != strCertSN.Replace(StringResources.StringTable.GetString2(80896), "").ToUpper())
				{
					ShowLog(StringResources.StringTable.GetString2(83776) + strCredtialNumber + StringResources.StringTable.GetString2(83816) + strCertSN); return StringResources.StringTable.GetString2(83862);
				}
				// Every mode except -1 requires both certificate subjects to be non-empty and
				// identical. This includes mode 0, which is checked before it delegates.
				if (cframework != -1)
				{
					string sencertName = GetCertContent(strCert, AlvorioCAType.X509Struct.SUBJECT);
					string ssigncertName = GetCertContent(sSignCert, AlvorioCAType.X509Struct.SUBJECT);
					if (sencertName == null || sencertName == "")
					{
						ShowLog(StringResources.StringTable.GetString2(83878)); return StringResources.StringTable.GetString2(83938);
					}
					if (ssigncertName == null || ssigncertName == "")
					{
						ShowLog(StringResources.StringTable.GetString2(83954)); return StringResources.StringTable.GetString2(84014);
					}
					if (sencertName != ssigncertName)
					{
						ShowLog(StringResources.StringTable.GetString2(84030) + sencertName + StringResources.StringTable.GetString2(84098) + ssigncertName); return StringResources.StringTable.GetString2(84136);
					}
				}
				
				// Mode -1 protects the key with the reference path, 0 delegates, 1 uses
				// sAEStrCert, and 2 and 3 layer both sources. Any other value skips all branches
				// and leaves strEncryptSK empty.
				if (cframework == -1)
				{
					ShowLog(StringResources.StringTable.GetString2(84152));
					strEncryptSK = GetEncryptSK(sessionKey, activeXReference);
					if (string.IsNullOrEmpty(strEncryptSK))
					{
						ShowLog(StringResources.StringTable.GetString2(84178));
						return StringResources.StringTable.GetString2(84204);
					}
				}
				else if (cframework == 0)
				{
					// The result of CreateLastTBFileNoEnCryt is returned unchanged. Note that
					// piccrefnum precedes operate in this argument list, unlike this method's own
					// parameters.
					return CreateLastTBFileNoEnCryt(inputFile, outputFile, activeXReference, iType, content, extensionContent, bizBlockContent, bizICCard, bizContent, piccrefnum, operate);
				}
				else
				{
					if (cframework == 1)
					{
						ShowLog(StringResources.StringTable.GetString2(84220));
						ShowLog(StringResources.StringTable.GetString2(84246) + strCert);
						if (string.IsNullOrEmpty(sAEStrCert))
						{
							ShowLog(StringResources.StringTable.GetString2(84280)); return StringResources.StringTable.GetString2(84308);
						}
						
						// The key is encrypted with sAEStrCert, then decrypted again, and the
						// method aborts unless the round trip gives back sessionKey exactly.
						strEncryptSK = GetEncryptSK(sessionKey, sAEStrCert);
						
						ShowLog(StringResources.StringTable.GetString2(84324));
						if (GetDecryptSK(strEncryptSK) != sessionKey)
						{
							ShowLog(StringResources.StringTable.GetString2(84366)); return StringResources.StringTable.GetString2(84412);
						}
					}
					else if (cframework == 2)
					{
						ShowLog(StringResources.StringTable.GetString2(84428));
						// sTemp keeps the inner layer made from the reference path. The outer
						// layer with sAEStrCert is wrapped around it, and only that outer layer is
						// round-trip checked against sTemp.
						string sTemp = strEncryptSK = GetEncryptSK(sessionKey, activeXReference);
						if (string.IsNullOrEmpty(strEncryptSK))
						{
							ShowLog(StringResources.StringTable.GetString2(84178));
							return StringResources.StringTable.GetString2(84204);
						}
						
						ShowLog(StringResources.StringTable.GetString2(84246) + strCert);
						if (string.IsNullOrEmpty(sAEStrCert))
						{
							ShowLog(StringResources.StringTable.GetString2(84280)); return StringResources.StringTable.GetString2(84308);
						}
						
						strEncryptSK = GetEncryptSK(strEncryptSK, sAEStrCert);

						ShowLog(StringResources.StringTable.GetString2(84476));
						if (GetDecryptSK(strEncryptSK) != sTemp)
						{
							ShowLog(StringResources.StringTable.GetString2(84366)); return StringResources.StringTable.GetString2(84412);
						}
					}
					else if (cframework == 3)
					{
						string sTemp1 = "";
						ShowLog(StringResources.StringTable.GetString2(84520));
						ShowLog(StringResources.StringTable.GetString2(84246) + strCert);
						if (string.IsNullOrEmpty(sAEStrCert))
						{
							ShowLog(StringResources.StringTable.GetString2(84280));
							return StringResources.StringTable.GetString2(84308);
						}
						
						// This is the reverse order of mode 2. The sAEStrCert layer is made and
						// round-trip checked first, and the outer layer from the reference path is
						// then only checked for being non-empty.
						sTemp1 = strEncryptSK = GetEncryptSK(sessionKey, sAEStrCert);

						ShowLog(StringResources.StringTable.GetString2(84568));
						if (GetDecryptSK(sTemp1) != sessionKey)
						{
							ShowLog(StringResources.StringTable.GetString2(84618));
							return StringResources.StringTable.GetString2(84412);
						}

						strEncryptSK = GetEncryptSK(strEncryptSK, activeXReference);
						if (string.IsNullOrEmpty(strEncryptSK))
						{
							ShowLog(StringResources.StringTable.GetString2(84178));
							return StringResources.StringTable.GetString2(84204);
						}
					}
				}

				UpdateProgressBar(StringResources.StringTable.GetString2(84698), 10);

				strResult = string.Format(StringResources.StringTable.GetString2(84732));
				ShowLog(strResult);
				// An existing output file is deleted first. If that delete fails, the method
				// returns an error and does not reuse the file.
				if (File.Exists(outputFile))
				{
					ShowLog(StringResources.StringTable.GetString2(84760)); try
					{
						File.Delete(outputFile);
					}
					catch (Exception ex)
					{
						ShowLog(StringResources.StringTable.GetString2(84786)); ShowLog(StringResources.StringTable.GetString2(84798) + ex.Message + StringResources.StringTable.GetString2(77326) + ex.StackTrace); return StringResources.StringTable.GetString2(84818);
					}
				}

				// The temporary file gets exactly the encoded ciphertext and nothing else, so its
				// hash at the end covers the body alone.
				string tempFile = outputFile + StringResources.StringTable.GetString2(84834);

				FileStream fs1 = File.Open(outputFile, FileMode.Create, FileAccess.Write);
				FileStream fs2 = File.Open(tempFile, FileMode.Create, FileAccess.Write);
				ShowLog(StringResources.StringTable.GetString2(84846));
				// The header and leading sections must be written before the encrypted body,
				// because fs1 is only appended to in order.
				WriteUtf8Text(fs1, StringResources.StringTable.GetString2(84862));
				WriteUtf8Text(fs1, StringResources.StringTable.GetString2(84946));
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(85078), content);
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(85108), extensionContent);
				ShowLog(StringResources.StringTable.GetString2(85132));
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(85168), strCertSN);
				
				strResult = string.Format(StringResources.StringTable.GetString2(85200));
				ShowLog(strResult);
				WriteUtf8Text(fs1, StringResources.StringTable.GetString2(85254));
				
				IntPtr hProv = System.IntPtr.Zero;
				ShowLog(StringResources.StringTable.GetString2(85284));
				// Context acquisition is retried with successively different flags, and the last
				// attempt also switches the provider type. The result of that final attempt is not
				// checked here; a failure surfaces later when hKey stays zero.
				if (!CryptAcquireContextW(ref hProv, null, null, AcquireFlagsPrimary, 0))
				{
					if (!CryptAcquireContextW(ref hProv, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackOne))
					{
						if (!CryptAcquireContextW(ref hProv, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackTwo))
						{
							if (!CryptAcquireContextW(ref hProv, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackThree))
							{
								CryptAcquireContextW(ref hProv, null, null, FallbackProviderType, AcquireFlagsFallbackThree);
							}
						}
					}
				}

				ShowLog(StringResources.StringTable.GetString2(85308));
				IntPtr hHash = System.IntPtr.Zero;
				IntPtr hKey = System.IntPtr.Zero;
				
				// The derived key depends on a hash of the session-key text, so the same
				// sessionKey passed to DecryptFile reproduces it.
				CryptCreateHash(hProv, HashAlgorithmId, 0, 0, ref hHash);
				// Each hex character is copied as one byte, so the 128 characters fill all 128
				// bytes of keyBytes and the whole array is hashed.
				byte[] keyBytes = new byte[128];
				
				for (int i = 0; i < sessionKey.Length; i++)
				{
					keyBytes[i] = (byte)sessionKey[i];
				}
				CryptHashData(hHash, keyBytes, (uint)keyBytes.Length, 0);
				
				CryptDeriveKey(hProv, KeyAlgorithmId, hHash, 0, ref hKey);

				CryptDestroyHash(hHash);
				// Without a key, the open handles, both streams and both paths go to
				// AbandonTBFile, and its result is returned.
				if (hKey == System.IntPtr.Zero)
				{
					return AbandonTBFile(hProv, fs1, fs2, tempFile, outputFile, StringResources.StringTable.GetString2(69826));
				}
				// Up to 768 bytes are read per block. The buffer is 777 long to leave room for
				// what CryptEncrypt may append on the final call. 1200 bytes of output space
				// exceeds the 1036 Base64 characters needed for 777 input bytes.
				int bufferSize = 777;
				byte[] readBuffer = new byte[bufferSize];
				byte[] encodedBuffer = new byte[1200];
				int bytesRead = 0;
				int totalRead = 0;
				long fileLength = new FileInfo(inputFile).Length;

				UpdateProgressBar(StringResources.StringTable.GetString2(85332), 20);
				FileStream inputStream = System.IO.File.Open(inputFile, FileMode.Open, FileAccess.Read, FileShare.Read);
				int blockIndex = 0;

				do
				{
					// Example with a 2000-byte file: the blocks are 768 (total 768), 768 (total
					// 1536) and 464 (total 2000). Only the third block reaches fileLength, so only
					// it is encrypted with final set to true. An empty file reads 0 bytes at once
					// and breaks out, so no block is encrypted or written.
					bytesRead = inputStream.Read(readBuffer, 0, 768);
					if (bytesRead == 0) break;
					totalRead += bytesRead;
					if (totalRead < fileLength)
					{
						// bytesRead goes in as the plaintext length and comes back as the
						// ciphertext length that CryptEncrypt produced in readBuffer.
						CryptEncrypt(hKey, IntPtr.Zero, false, 0, readBuffer, ref bytesRead, bufferSize);
					}
					else
					{
						CryptEncrypt(hKey, IntPtr.Zero, true, 0, readBuffer, ref bytesRead, bufferSize);
					}
					// Each block is Base64-encoded separately and appended, so the body is a
					// concatenation of per-block encodings. The returned length is the number of
					// bytes written to both streams.
					bytesRead = ComFunction.Base64Enc(readBuffer, encodedBuffer, bytesRead);
					fs1.Write(encodedBuffer, 0, bytesRead);
					fs2.Write(encodedBuffer, 0, bytesRead);

					// Progress maps the body onto the range 20 to 90. For example, halfway through
					// the file gives 2000/2 × 70 / 2000 + 20 = 55.
					decimal iProgressValue = (decimal)totalRead * 70 / (decimal)fileLength + 20;
					// The bar is refreshed on blocks 0, 50, 100 and so on, which is about every
					// 38,400 input bytes. Split('.') drops the fractional part for the displayed
					// text only.
					if (blockIndex % 50 == 0)
					{
						UpdateProgressBar(StringResources.StringTable.GetString2(85368) + iProgressValue.ToString().Split('.')[0] + StringResources.StringTable.GetString2(85406), iProgressValue);
					}
					
					blockIndex++;
				}
				while (totalRead < fileLength);
				inputStream.Close();
				fs2.Close();
				
				if (hKey != System.IntPtr.Zero)
				{
					CryptDestroyKey(hKey);
				}
				
				if (hProv != System.IntPtr.Zero)
				{
					CryptReleaseContext(hProv, 0);
				}
				
				// The closing text of the body section is written only after the whole input is
				// encrypted and the CryptoAPI handles are released.
				WriteUtf8Text(fs1, StringResources.StringTable.GetString2(85412));
				
				UpdateProgressBar(StringResources.StringTable.GetString2(85448), 90);
				strResult = string.Format(StringResources.StringTable.GetString2(85492));
				ShowLog(strResult);

				UpdateProgressBar(StringResources.StringTable.GetString2(85562), 92);
				ShowLog(StringResources.StringTable.GetString2(85608) + inputFile);
				
				// The signature is computed over the plaintext input. It is written here, hashed,
				// packed into content_, and reused to verify the decrypted output at the end.
				string signature = SignFileWithSha1(inputFile, iType);
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(85630), signature);

				string signatureHash = ComFunction.HashString(signature);
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(85672), signatureHash);
				
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(85724), sReference);
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(85766), strCert);
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(85808), sSignCert);
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(85836), strEncryptSK);

				string encryptSKHash = ComFunction.HashString(strEncryptSK);
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(85870), encryptSKHash);
				
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(85914), bizBlockContent);
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(85938), bizICCard);

				String unitName = GetCertUnitName();
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(85966), unitName);

				// This single timestamp is prefixed to the machine key, bizContent and
				// piccrefnum+operate before each is hashed, which ties those three hashes to the
				// same written time.
				string timeStamp = DateTime.Now.ToString(StringResources.StringTable.GetString2(85986));
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(86028), timeStamp);

				strResult = GetCurrentMachineKey();
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(86052), strResult);
				
				strResult = timeStamp + strResult;
				strResult = ComFunction.HashString(strResult);
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(86076), strResult);
				
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(86108), bizContent);
				strResult = timeStamp + bizContent;
				strResult = ComFunction.HashString(strResult);
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(86126), strResult);
				
				// The session-key hash and the plaintext hash computed before encryption are
				// stored together, joined by a string-table separator.
				string hashInfo = sessionKeyHash + StringResources.StringTable.GetString2(86152) + fileHash;
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(86162), hashInfo);
				
				UpdateProgressBar(StringResources.StringTable.GetString2(86180), 94);
				// The temporary file is hashed and then deleted, so encryptedHash covers only the
				// concatenated Base64 body.
				string encryptedHash = ComFunction.HashFile(tempFile, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
				System.IO.File.Delete(tempFile);
				
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(86230), encryptedHash);
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(86244), StringResources.StringTable.GetString2(86264));
				// The ciphertext hash, signature, block content, IC card field and unit name are
				// joined with one separator and a suffix, then encrypted with a fixed string-table
				// key by EncryptStr.
				string content_ = encryptedHash + StringResources.StringTable.GetString2(68794) + signature + StringResources.StringTable.GetString2(68794) + bizBlockContent + StringResources.StringTable.GetString2(68794) + bizICCard + StringResources.StringTable.GetString2(68794) + unitName + StringResources.StringTable.GetString2(86272);
				string encContent = EncryptStr(StringResources.StringTable.GetString2(86306), content_);
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(86338), encContent);
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(86356), piccrefnum);
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(86376), operate);
				strResult = timeStamp + piccrefnum + operate;
				strResult = ComFunction.HashString(strResult);
				WriteXmlSection(fs1, StringResources.StringTable.GetString2(86402), strResult);
				WriteUtf8Text(fs1, StringResources.StringTable.GetString2(86436));
				// fs1 is flushed and closed before any check that reads the output back, such as
				// DecryptFile.
				fs1.Flush();
				fs1.Close();

				ShowLog(StringResources.StringTable.GetString2(86458));
				UpdateProgressBar(StringResources.StringTable.GetString2(86494), 95);
				strResult = string.Format(StringResources.StringTable.GetString2(86538));
				ShowLog(strResult);

				// Only modes 2 and 3 compare the certificate file, if one now exists, with
				// strCert. A differing file aborts the method, while a missing file is only
				// logged.
				if ((cframework == 2) || (cframework == 3))
				{
					try
					{
						ShowLog(StringResources.StringTable.GetString2(86568) + strCertFile);
						if (File.Exists(strCertFile))
						{
							ShowLog(StringResources.StringTable.GetString2(86582));
							string strCert1 = File.ReadAllText(strCertFile);
							if (strCert != strCert1)
							{
								ShowLog(StringResources.StringTable.GetString2(86608));
								ShowLog(StringResources.StringTable.GetString2(86646) + strCert1);
								ShowLog(StringResources.StringTable.GetString2(86674) + strCert);
								return StringResources.StringTable.GetString2(86706);
							}
						}
						else
						{
							ShowLog(StringResources.StringTable.GetString2(86722));
						}
					}
					catch (Exception e)
					{
						ShowLog(StringResources.StringTable.GetString2(86750)); ShowLog(StringResources.StringTable.GetString2(86760) + e.Message + StringResources.StringTable.GetString2(77326) + e.StackTrace); return StringResources.StringTable.GetString2(86820);
					}
				}
				
				UpdateProgressBar(StringResources.StringTable.GetString2(86836), 100);
				ShowLog(StringResources.StringTable.GetString2(86890));
				
				// The finished file is decrypted into a side file with the same session key, and
				// FileVerify must then accept that file with sSignCert and the same signature.
				// Only then is the side file removed and success returned.
				string decFile = outputFile + StringResources.StringTable.GetString2(86910);
				if (DecryptFile(outputFile, decFile, sessionKey, null))
				{
					ShowLog(StringResources.StringTable.GetString2(86922));
					if (FileVerify(decFile, sSignCert, signature, iType, null, 0, 1) == StringResources.StringTable.GetString2(11324))
					{
						File.Delete(decFile);
						string strInvertedKey = StringResources.StringTable.GetString2(86952);
						for (int j = 0; j < sessionKey.Length; j++)
						{
							strInvertedKey += ((~sessionKey[j])).ToString();
						}
						strResult = string.Format(StringResources.StringTable.GetString2(86964));
						ShowLog(strResult);
						return StringResources.StringTable.GetString2(11324);
					}
				}
				
				// This path is reached when decryption or verification fails. The side file is
				// deleted and control falls through to the generic failure result.
				File.Delete(decFile);
				ShowLog(StringResources.StringTable.GetString2(84798));
			}
			catch (Exception e1)
			{
				// The stack trace and message are logged, and the method then returns the same
				// failure entry 69826 as the non-exception failures.
				ShowLog(StringResources.StringTable.GetString2(86994) + e1.StackTrace + StringResources.StringTable.GetString2(77326) + e1.Message);
			}

			return StringResources.StringTable.GetString2(69826);
		}


	}
}
