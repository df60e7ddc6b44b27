/*
 * Encrypts a source file into a text package and checks that the package can be read back before
 * reporting success. CreateLastTBFileZJS validates its arguments and certificates, then builds a
 * random session key. It wraps that key under the certificate file, a server key, or both,
 * depending on Secret; mode 0 hands the job to CreateLastTBFileNoEnCryt. It writes a header, then
 * the source encrypted chunk by chunk through the Windows CryptoAPI and encoded, then a trailer of
 * signatures, hashes and descriptive fields. A side file receives the same encoded ciphertext and
 * is hashed, then deleted. Finally the package is decrypted to a temporary file and checked with
 * FileVerify, and problems are reported as returned resource strings rather than thrown.
 */
using NorvoBex;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CertificateTbFiles
{
	internal abstract partial class TbFileBuilder : CABase
	{
		/// <summary>
		/// Returns the resource text at 4400 only when the finished package decrypts and passes
		/// FileVerify. Argument and certificate problems return their own resource texts. A missing
		/// derived key, a failed verification and any caught exception all return the text at 4504.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string CreateLastTBFileZJS(string FilePath, string OutFilePath, string cerFilePath, string svsInfoSignature, int Secret, short svsServerAlgorithmic, string strFileProperty, string strFileDesc, string strRecUser, string strDepartment, string strCjr, string strCjdwjgdm, string strSeal)
		{
			try
			{
				this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(512));
				this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(592));
				this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(616) + FilePath);
				string text = "";
				// Both paths are required, and an empty one returns before anything on disk is
				// touched.
				bool flag = string.IsNullOrEmpty(FilePath) || string.IsNullOrEmpty(OutFilePath);
				string result3;
				if (flag)
				{
					string result2 = LocalizedResources.TextResources.tBpGVyvFAV(634);
					result3 = result2;
					return result3;
				}
				else
				{
					this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(650));
					// Only 0 and 1 are accepted for svsServerAlgorithmic; the value is later
					// passed to SignFileSha1 and FileVerify.
					bool flag2 = svsServerAlgorithmic < 0 || svsServerAlgorithmic > 1;
					if (flag2)
					{
						string result2 = LocalizedResources.TextResources.tBpGVyvFAV(684);
						result3 = result2;
						return result3;
					}
					else
					{
						bool flag3 = string.IsNullOrEmpty(cerFilePath);
						if (flag3)
						{
							this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(700));
							string result2 = LocalizedResources.TextResources.tBpGVyvFAV(736);
							result3 = result2;
							return result3;
						}
						else
						{
							// svsInfoSignature is required because it is the key that encrypts the
							// record of hashes and session key appended to the wrapped key near
							// the end.
							bool flag4 = string.IsNullOrEmpty(svsInfoSignature);
							if (flag4)
							{
								this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(4688));
								string result2 = LocalizedResources.TextResources.tBpGVyvFAV(4544);
								result3 = result2;
								return result3;
							}
							else
							{
								// The certificate file is read as text with four resource
								// substrings removed; this stripped text2 is later written into
								// the trailer.
								string text2 = File.ReadAllText(cerFilePath).Replace(LocalizedResources.TextResources.tBpGVyvFAV(752), "").Replace(LocalizedResources.TextResources.tBpGVyvFAV(810), "").Replace(LocalizedResources.TextResources.tBpGVyvFAV(864), "").Replace(LocalizedResources.TextResources.tBpGVyvFAV(870), "");
								// Modes 0 and 1 skip IsCertificateValid; every other Secret value,
								// including -1, 2 and 3, must pass it.
								bool flag5 = Secret != 0 && Secret != 1 && !this.IsCertificateValid(text2);
								if (flag5)
								{
									string result2 = LocalizedResources.TextResources.tBpGVyvFAV(876);
									result3 = result2;
									return result3;
								}
								else
								{
									string cerBase = File.ReadAllText(cerFilePath).Replace(LocalizedResources.TextResources.tBpGVyvFAV(752), "").Replace(LocalizedResources.TextResources.tBpGVyvFAV(810), "").Replace(LocalizedResources.TextResources.tBpGVyvFAV(864), "").Replace(LocalizedResources.TextResources.tBpGVyvFAV(870), "");
									bool flag6 = Secret != 0 && Secret != 1 && !this.IsCertificateValid(cerBase);
									if (flag6)
									{
										string result2 = LocalizedResources.TextResources.tBpGVyvFAV(4562);
										result3 = result2;
										return result3;
									}
									else
									{
										this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(892));
										// Four GUID strings, each with the resource substring
										// removed, are joined into text3, the session key text. It
										// seeds the CryptoAPI key, is wrapped by GetEncryptSK, and
										// is used again for the final DecryptFile check.
										string arg = Guid.NewGuid().ToString().Replace(LocalizedResources.TextResources.tBpGVyvFAV(122), "");
										string arg2 = Guid.NewGuid().ToString().Replace(LocalizedResources.TextResources.tBpGVyvFAV(122), "");
										string arg3 = Guid.NewGuid().ToString().Replace(LocalizedResources.TextResources.tBpGVyvFAV(122), "");
										string text3 = string.Concat(new string[]
										{
											arg,
											arg2,
											arg3,
											Guid.NewGuid().ToString().Replace(LocalizedResources.TextResources.tBpGVyvFAV(122), "")
										});
										this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(912));
										// text4, the hashed session key, appears in the trailer
										// only paired with the source-file hash.
										string text4 = NorvoBex.ComFunction.HashStringNew(text3);
										this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(936));
										// text5 is the SHA1 of the unencrypted source, taken
										// before anything is written. The stream is closed so the
										// encryption step can reopen the file.
										Stream stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
										string text5 = NorvoBex.ComFunction.Hash(stream, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
										stream.Close();
										TbFileBuilder.UpdateProgressBar(LocalizedResources.TextResources.tBpGVyvFAV(970), 5m);
										this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(990));
										string text6 = "";
										// The cast keeps only the low 16 bits, so an int such as
										// 65537 becomes 1 and 65535 becomes -1, and every later
										// mode test sees the truncated value.
										Secret = (short)Secret;
										this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1012) + Secret.ToString());
										// text7 is removed now, so the Secret 2/3 comparison near
										// the end only sees content written after this point; if
										// deletion fails, the method stops before any output file
										// exists.
										string text7 = Application.StartupPath + LocalizedResources.TextResources.tBpGVyvFAV(1038);
										try
										{
											bool flag7 = File.Exists(text7);
											if (flag7)
											{
												File.Delete(text7);
											}
										}
										catch (Exception)
										{
											this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1104));
											string result2 = LocalizedResources.TextResources.tBpGVyvFAV(1164);
											result3 = result2;
											return result3;
										}
										// certEncrypt is passed to AppendCertInfoToFile, whose
										// result svsServerKey wraps the session key in modes 1, 2
										// and 3, where an empty value fails the build. text holds
										// the certificate context string, which goes into the
										// trailer and to FileVerify.
										string certEncrypt = this.GetCertEncrypt();
										string svsServerKey = this.AppendCertInfoToFile(certEncrypt);
										text = this.GetCertConext();
										this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1180) + text);
										string certContent = this.GetCertContent(text, NorvoBex.AlvorioCAType.X509Struct.SERIALNUMBER);
										string certSN = this.GetCertSN();
										bool flag8 = this.IsNeedCheckGetCertSN();
										if (flag8)
										{
											// Both serial numbers lose the same resource substring
											// and are upper-cased, so they count as different only
											// if the remaining characters differ ignoring case.
											bool flag9 = certContent.Replace(LocalizedResources.TextResources.tBpGVyvFAV(1204), "").ToUpper() != certSN.Replace(LocalizedResources.TextResources.tBpGVyvFAV(1204), "").ToUpper();
											if (flag9)
											{
												this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1210) + certContent + LocalizedResources.TextResources.tBpGVyvFAV(1250) + certSN);
												string result2 = LocalizedResources.TextResources.tBpGVyvFAV(1296);
												result3 = result2;
												return result3;
											}
										}
										// For every mode except -1, the subject taken from
										// certEncrypt must be present and equal to the subject of
										// the certificate context. This also runs for mode 0
										// before it hands off.
										bool flag10 = Secret != -1;
										if (flag10)
										{
											string certContent2 = this.GetCertContent(certEncrypt, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
											string certContent3 = this.GetCertContent(text, NorvoBex.AlvorioCAType.X509Struct.SUBJECT);
											bool flag11 = string.IsNullOrEmpty(certContent2);
											if (flag11)
											{
												this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1312));
												string result2 = LocalizedResources.TextResources.tBpGVyvFAV(1372);
												result3 = result2;
												return result3;
											}
											bool flag12 = string.IsNullOrEmpty(certContent3);
											if (flag12)
											{
												this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1388));
												string result2 = LocalizedResources.TextResources.tBpGVyvFAV(1448);
												result3 = result2;
												return result3;
											}
											bool flag13 = certContent2 != certContent3;
											if (flag13)
											{
												this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1464) + certContent2 + LocalizedResources.TextResources.tBpGVyvFAV(1532) + certContent3);
												string result2 = LocalizedResources.TextResources.tBpGVyvFAV(1570);
												result3 = result2;
												return result3;
											}
										}
										// Wrapping by mode: -1 uses cerFilePath only; 0 delegates
										// everything to CreateLastTBFileNoEnCryt; 1 uses
										// svsServerKey only; 2 wraps with the certificate and then
										// svsServerKey; 3 wraps with svsServerKey and then the
										// certificate. Any other value leaves text6 empty, and the
										// build continues.
										bool flag14 = Secret == -1;
										if (flag14)
										{
											this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1586));
											text6 = this.GetEncryptSK(text3, cerFilePath);
											bool flag15 = string.IsNullOrEmpty(text6);
											if (flag15)
											{
												this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1612));
												string result2 = LocalizedResources.TextResources.tBpGVyvFAV(1638);
												result3 = result2;
												return result3;
											}
										}
										else
										{
											bool flag16 = Secret == 0;
											if (flag16)
											{
												string result2 = this.CreateLastTBFileNoEnCryt(FilePath, OutFilePath, cerFilePath, svsServerAlgorithmic, strFileProperty, strFileDesc, strRecUser, strDepartment, strCjr, strSeal, strCjdwjgdm);
												result3 = result2;
												return result3;
											}
											bool flag17 = Secret == 1;
											if (flag17)
											{
												this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(4722));
												this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1680) + certEncrypt);
												bool flag18 = string.IsNullOrEmpty(svsServerKey);
												if (flag18)
												{
													this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1714));
													string result2 = LocalizedResources.TextResources.tBpGVyvFAV(1742);
													result3 = result2;
													return result3;
												}
												// The round trip through GetDecryptSK must give back
												// the plain session key; otherwise the wrap is
												// rejected before the output file is opened.
												text6 = this.GetEncryptSK(text3, svsServerKey);
												this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1758));
												string decryptSK = this.GetDecryptSK(text6);
												bool flag19 = decryptSK != text3;
												if (flag19)
												{
													this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1800));
													string result2 = LocalizedResources.TextResources.tBpGVyvFAV(1846);
													result3 = result2;
													return result3;
												}
											}
											else
											{
												bool flag20 = Secret == 2;
												if (flag20)
												{
													this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1862));
													// text8 keeps the certificate-wrapped key, so the
													// check below can confirm that GetDecryptSK on the
													// double-wrapped text returns exactly this inner
													// layer.
													string text8 = this.GetEncryptSK(text3, cerFilePath);
													text6 = text8;
													this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1680) + certEncrypt);
													bool flag21 = string.IsNullOrEmpty(svsServerKey);
													if (flag21)
													{
														this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1714));
														string result2 = LocalizedResources.TextResources.tBpGVyvFAV(1742);
														result3 = result2;
														return result3;
													}
													text6 = this.GetEncryptSK(text6, svsServerKey);
													bool flag22 = string.IsNullOrEmpty(text6);
													if (flag22)
													{
														this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1612));
														string result2 = LocalizedResources.TextResources.tBpGVyvFAV(1638);
														result3 = result2;
														return result3;
													}
													this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1910));
													string decryptSK2 = this.GetDecryptSK(text6);
													bool flag23 = decryptSK2 != text8;
													if (flag23)
													{
														this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1800));
														string result2 = LocalizedResources.TextResources.tBpGVyvFAV(1846);
														result3 = result2;
														return result3;
													}
												}
												else
												{
													bool flag24 = Secret == 3;
													if (flag24)
													{
														string text9 = "";
														this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1954));
														this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1680) + certEncrypt);
														bool flag25 = string.IsNullOrEmpty(svsServerKey);
														if (flag25)
														{
															this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1714));
															string result2 = LocalizedResources.TextResources.tBpGVyvFAV(1742);
															result3 = result2;
															return result3;
														}
														// text9 holds the single server-wrapped layer, and
														// its round-trip check runs before the certificate
														// layer is added on top of it in text6.
														text9 = (text6 = this.GetEncryptSK(text3, svsServerKey));
														this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(2002));
														string decryptSK3 = this.GetDecryptSK(text9);
														bool flag26 = decryptSK3 != text3;
														if (flag26)
														{
															this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(2052));
															string result2 = LocalizedResources.TextResources.tBpGVyvFAV(1846);
															result3 = result2;
															return result3;
														}
														text6 = this.GetEncryptSK(text6, cerFilePath);
														bool flag27 = string.IsNullOrEmpty(text6);
														if (flag27)
														{
															this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(1612));
															string result2 = LocalizedResources.TextResources.tBpGVyvFAV(1638);
															result3 = result2;
															return result3;
														}
													}
												}
											}
										}
										// The progress bar moves to 10 once the key is wrapped,
										// before any output file is created.
										TbFileBuilder.UpdateProgressBar(LocalizedResources.TextResources.tBpGVyvFAV(2132), 10m);
										string message = string.Format(LocalizedResources.TextResources.tBpGVyvFAV(2166), new object[0]);
										this.ShowLog(message);
										// An existing output is deleted first; if it cannot be
										// removed, the method returns an error instead of writing
										// into it.
										bool flag28 = File.Exists(OutFilePath);
										if (flag28)
										{
											this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(2194));
											try
											{
												File.Delete(OutFilePath);
											}
											catch (Exception ex)
											{
												this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(2220));
												this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(2232) + ex.Message + LocalizedResources.TextResources.tBpGVyvFAV(2252) + ex.StackTrace);
												string result2 = LocalizedResources.TextResources.tBpGVyvFAV(2260);
												result3 = result2;
												return result3;
											}
										}
										// path names a side file that receives exactly the same
										// encoded ciphertext as the output. Its SHA1 is taken
										// twice for the trailer, and it is then deleted.
										string path = OutFilePath + LocalizedResources.TextResources.tBpGVyvFAV(2276);
										FileStream outputFileStream = File.Open(OutFilePath, FileMode.Create, FileAccess.Write);
										FileStream fileStream = File.Open(path, FileMode.Create, FileAccess.Write);
										this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(2288));
										// The header consists of two fixed strings followed by the
										// property, description and certificate serial sections,
										// all written before any ciphertext.
										this.WriteUtf8(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(2304));
										this.WriteUtf8(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(2388));
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(2520), strFileProperty);
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(2550), strFileDesc);
										this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(2574));
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(2610), certSN);
										message = string.Format(LocalizedResources.TextResources.tBpGVyvFAV(2642), new object[0]);
										this.ShowLog(message);
										this.WriteUtf8(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(2696));
										// hProv can stay zero if every acquisition attempt fails.
										// The hash and derive calls then fail, and hKey stays
										// zero, which the check after derivation catches.
										IntPtr hProv = IntPtr.Zero;
										this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(2726));
										// Each acquisition attempt runs only if the previous one
										// failed. The order is default keyset, new keyset, machine
										// keyset, then silent. The fallback provider type is tried
										// last. The outcome is checked through the derived key
										// below.
										bool flag29 = !TbFileBuilder.CryptAcquireContextW(ref hProv, null, null, PrimaryProviderType, 0U) && !TbFileBuilder.CryptAcquireContextW(ref hProv, null, null, PrimaryProviderType, AcquireFlagNewKeyset) && !TbFileBuilder.CryptAcquireContextW(ref hProv, null, null, PrimaryProviderType, AcquireFlagMachineKeyset) && !TbFileBuilder.CryptAcquireContextW(ref hProv, null, null, PrimaryProviderType, AcquireFlagSilent);
										if (flag29)
										{
											TbFileBuilder.CryptAcquireContextW(ref hProv, null, null, FallbackProviderType, AcquireFlagSilent);
										}
										this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(2750));
										IntPtr replacedKeyHandle = IntPtr.Zero;
										IntPtr hKey = IntPtr.Zero;
										TbFileBuilder.CryptCreateHash(hProv, HashAlgorithmId, 0U, 0U, ref replacedKeyHandle);
										// Each session-key char is copied as its low byte into a
										// fixed 128-byte buffer, and all 128 bytes are hashed. A
										// shorter key is therefore padded with zeros, and text3
										// must not exceed 128 characters or the copy throws into
										// the outer catch.
										byte[] array = new byte[128];
										for (int i = 0; i < text3.Length; i++)
										{
											array[i] = (byte)text3[i];
										}
										TbFileBuilder.CryptHashData(replacedKeyHandle, array, (uint)array.Length, 0U);
										TbFileBuilder.CryptDeriveKey(hProv, KeyAlgorithmId, replacedKeyHandle, 0U, ref hKey);
										// Only hKey is needed from here on, so the hash object is
										// destroyed right after derivation.
										TbFileBuilder.CryptDestroyHash(replacedKeyHandle);
										// Without a key nothing can be encrypted, so the context
										// is released, both open files are closed and deleted, and
										// the generic failure text is returned.
										if (hKey == IntPtr.Zero)
										{
											if (hProv != IntPtr.Zero)
											{
												TbFileBuilder.CryptReleaseContext(hProv, 0U);
											}
											outputFileStream.Close();
											fileStream.Close();
											File.Delete(path);
											File.Delete(OutFilePath);
											return LocalizedResources.TextResources.tBpGVyvFAV(4504);
										}
										// Chunks are read 768 bytes at a time into a 777-byte
										// buffer, and 777 is passed to CryptEncrypt as the buffer
										// size so the final call has room for padding. 768 is a
										// multiple of 8, 16 and 3. With standard Base64 a full
										// chunk becomes 1024 characters and a 777-byte final chunk
										// 1036, both within the 1200-byte array2.
										int num = 777;
										byte[] bytes = new byte[num];
										byte[] array2 = new byte[1200];
										int num2 = 0;
										int num3 = 0;
										long length = new FileInfo(FilePath).Length;
										TbFileBuilder.UpdateProgressBar(LocalizedResources.TextResources.tBpGVyvFAV(2774), 20m);
										FileStream fileStream2 = File.Open(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
										int j = 0;
										do
										{
											// For an empty source the first read returns 0 and the
											// loop ends with nothing encrypted or written to the
											// body.
											num2 = fileStream2.Read(bytes, 0, 768);
											bool flag30 = num2 == 0;
											if (flag30)
											{
												break;
											}
											num3 += num2;
											// Only the chunk whose running total reaches the
											// measured length is encrypted with Final set to true.
											// For example, a 2000-byte file gives chunks of 768,
											// 768 and 464 bytes, and only the 464-byte chunk is
											// final.
											bool flag31 = (long)num3 < length;
											if (flag31)
											{
												TbFileBuilder.CryptEncrypt(hKey, IntPtr.Zero, false, 0, bytes, ref num2, num);
											}
											else
											{
												TbFileBuilder.CryptEncrypt(hKey, IntPtr.Zero, true, 0, bytes, ref num2, num);
											}
											// num2 holds the encrypted length, possibly grown by
											// padding; Base64Enc replaces it with the encoded
											// length, and both files receive the same bytes.
											num2 = NorvoBex.ComFunction.Base64Enc(bytes, array2, num2);
											outputFileStream.Write(array2, 0, num2);
											fileStream.Write(array2, 0, num2);
											// Progress runs linearly from 20 to 90 across the
											// encryption; for example, 500,000 of 1,000,000 bytes
											// gives 55. It is shown on the first chunk and every
											// 50th chunk after, with the text cut at the first
											// '.'.
											decimal num4 = (decimal)num3 * 70m / length + 20m;
											bool flag32 = j % 50 == 0;
											if (flag32)
											{
												TbFileBuilder.UpdateProgressBar(LocalizedResources.TextResources.tBpGVyvFAV(2810) + num4.ToString().Split(new char[]
												{
													'.'
												})[0] + LocalizedResources.TextResources.tBpGVyvFAV(2848), num4);
											}
											j++;
										}
										while ((long)num3 < length);
										// The input and side file are closed here, but
										// outputFileStream stays open for the trailer. The key and
										// provider are released as soon as encryption ends.
										fileStream2.Close();
										fileStream.Close();
										bool flag33 = hKey != IntPtr.Zero;
										if (flag33)
										{
											TbFileBuilder.CryptDestroyKey(hKey);
										}
										bool flag34 = hProv != IntPtr.Zero;
										if (flag34)
										{
											TbFileBuilder.CryptReleaseContext(hProv, 0U);
										}
										this.WriteUtf8(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(2854));
										TbFileBuilder.UpdateProgressBar(LocalizedResources.TextResources.tBpGVyvFAV(2890), 90m);
										message = string.Format(LocalizedResources.TextResources.tBpGVyvFAV(2934), new object[0]);
										this.ShowLog(message);
										TbFileBuilder.UpdateProgressBar(LocalizedResources.TextResources.tBpGVyvFAV(3004), 92m);
										this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(3050) + FilePath);
										// text10, the signature of the unencrypted source, is
										// written together with its hash, included in the sealed
										// summary, and passed to FileVerify.
										string text10 = this.SignFileSha1(FilePath, svsServerAlgorithmic);
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(3072), text10);
										string value = NorvoBex.ComFunction.HashString(text10);
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(3114), value);
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(3166), text2);
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(3208), certEncrypt);
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(3250), text);
										// This record joins the source SHA1, the side-file
										// ciphertext SHA1 and the plain session key. It is
										// encrypted with svsInfoSignature and appended to text6
										// after the same separator, so the wrapped-key field
										// carries both parts.
										string text11 = string.Concat(new string[]
										{
											text5,
											LocalizedResources.TextResources.tBpGVyvFAV(4746),
											NorvoBex.ComFunction.HashFile(path, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1),
											LocalizedResources.TextResources.tBpGVyvFAV(4746),
											text3
										});
										string text12 = this.GetEncryptSK(text11, svsInfoSignature);
										text6 = text6 + LocalizedResources.TextResources.tBpGVyvFAV(4746) + text12;
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(3278), text6);
										string value2 = NorvoBex.ComFunction.HashString(text6);
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(3312), value2);
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(3356), strRecUser);
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(3380), strDepartment);
										string certUnitName = this.GetCertUnitName();
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(3408), certUnitName);
										// text13, the local time in a resource format, prefixes
										// three check hashes: one with the machine key, one with
										// strCjr, and one with strSeal plus strCjdwjgdm. Each
										// field is written next to its hash.
										string text13 = DateTime.Now.ToString(LocalizedResources.TextResources.tBpGVyvFAV(3428));
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(3470), text13);
										string arg4 = this.GetCurrentMachineKey();
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(3494), arg4);
										string text14 = text13 + arg4;
										text14 = NorvoBex.ComFunction.HashString(text14);
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(3518), text14);
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(3550), strCjr);
										text14 = text13 + strCjr;
										text14 = NorvoBex.ComFunction.HashString(text14);
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(3568), text14);
										// text15 pairs the hashed session key with the source
										// SHA1, using a separator.
										string text15 = text4 + LocalizedResources.TextResources.tBpGVyvFAV(3594) + text5;
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(3604), text15);
										TbFileBuilder.UpdateProgressBar(LocalizedResources.TextResources.tBpGVyvFAV(3622), 94m);
										// This second SHA1 of the side file must run while the
										// file still exists, so the deletion cannot move earlier.
										string text16 = NorvoBex.ComFunction.HashFile(path, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
										File.Delete(path);
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(3672), text16);
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(3686), LocalizedResources.TextResources.tBpGVyvFAV(3706));
										// text11 is reused for a second summary of ciphertext
										// hash, signature, recipient, department and unit name,
										// which EncryptStr seals with a fixed resource key.
										text11 = string.Concat(new string[]
										{
											text16,
											LocalizedResources.TextResources.tBpGVyvFAV(3714),
											text10,
											LocalizedResources.TextResources.tBpGVyvFAV(3714),
											strRecUser,
											LocalizedResources.TextResources.tBpGVyvFAV(3714),
											strDepartment,
											LocalizedResources.TextResources.tBpGVyvFAV(3714),
											certUnitName,
											LocalizedResources.TextResources.tBpGVyvFAV(3720)
										});
										string text17 = this.EncryptStr(LocalizedResources.TextResources.tBpGVyvFAV(3754), text11);
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(3786), text17);
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(3804), strSeal);
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(3824), strCjdwjgdm);
										text14 = text13 + strSeal + strCjdwjgdm;
										text14 = NorvoBex.ComFunction.HashString(text14);
										this.WriteXmlSection(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(3850), text14);
										// The closing text is written, and the stream is flushed
										// and closed before verification, because DecryptFile
										// reads the finished output.
										this.WriteUtf8(outputFileStream, LocalizedResources.TextResources.tBpGVyvFAV(3884));
										outputFileStream.Flush();
										outputFileStream.Close();
										this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(3906));
										TbFileBuilder.UpdateProgressBar(LocalizedResources.TextResources.tBpGVyvFAV(3942), 95m);
										message = string.Format(LocalizedResources.TextResources.tBpGVyvFAV(3986), new object[0]);
										this.ShowLog(message);
										// For modes 2 and 3, if text7 was recreated during the
										// run, its content must equal certEncrypt; a missing file
										// is only logged and does not stop the build.
										bool flag35 = Secret == 2 || Secret == 3;
										if (flag35)
										{
											try
											{
												this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(4016) + text7);
												bool flag36 = File.Exists(text7);
												if (flag36)
												{
													this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(4030));
													string text18 = File.ReadAllText(text7);
													bool flag37 = certEncrypt != text18;
													if (flag37)
													{
														this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(4056));
														this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(4094) + text18);
														this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(4122) + certEncrypt);
														string result2 = LocalizedResources.TextResources.tBpGVyvFAV(4154);
														result3 = result2;
														return result3;
													}
												}
												else
												{
													this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(4170));
												}
											}
											catch (Exception ex2)
											{
												this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(4198));
												this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(4208) + ex2.Message + LocalizedResources.TextResources.tBpGVyvFAV(2252) + ex2.StackTrace);
												string result2 = LocalizedResources.TextResources.tBpGVyvFAV(4268);
												result3 = result2;
												return result3;
											}
										}
										TbFileBuilder.UpdateProgressBar(LocalizedResources.TextResources.tBpGVyvFAV(4284), 100m);
										this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(4338));
										// The package is decrypted with text3 into a temporary
										// file and checked by FileVerify against the certificate
										// context and text10. Only a result equal to the pass text
										// is returned, and the temporary file is deleted whether
										// or not the check passes.
										string text19 = OutFilePath + LocalizedResources.TextResources.tBpGVyvFAV(4358);
										bool flag38 = this.DecryptFile(OutFilePath, text19, text3, null);
										bool flag39 = flag38;
										if (flag39)
										{
											this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(4370));
											string text20 = this.FileVerify(text19, text, text10, svsServerAlgorithmic, null, 0, 1);
											bool flag40 = text20 == LocalizedResources.TextResources.tBpGVyvFAV(4400);
											if (flag40)
											{
												File.Delete(text19);
												message = string.Format(LocalizedResources.TextResources.tBpGVyvFAV(4418), new object[0]);
												this.ShowLog(message);
												string result2 = LocalizedResources.TextResources.tBpGVyvFAV(4400);
												result3 = result2;
												return result3;
											}
										}
										// After a failed decrypt or verification, the output
										// package stays on disk while the method falls through to
										// the failure text.
										File.Delete(text19);
										this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(2232));
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex3)
			{
				// Any exception, whether from file access, the key buffer copy or a crypto step,
				// is logged with its stack trace and ends in the same failure text as a failed
				// verification.
				this.ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(4448) + ex3.StackTrace + LocalizedResources.TextResources.tBpGVyvFAV(2252) + ex3.Message);
			}
			return LocalizedResources.TextResources.tBpGVyvFAV(4504);
		}
	}
}
