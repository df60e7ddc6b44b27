/*
 * Encrypts one or more documents into a single tag-structured text file, then checks the result by
 * decrypting it back and verifying each copy against its signature. The method splits the document
 * path list and draws a random key string for each document. It wraps that key under one or more
 * certificates chosen by the mode and writes the header fields. It then derives a CryptoAPI key
 * from each key string and streams each document, encrypted and Base64 encoded, into both the
 * result and a side .raw file. Signatures, hashes and metadata follow; the .raw file is hashed,
 * then deleted before the result is closed.
 */
using NorvoBex;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
namespace CertificateTbFiles
{
    internal abstract partial class TbFileBuilder : CABase
    {
		/// <summary>
		/// Returns a message string: an error text at the first failed check, the GetString(4400)
		/// text when every decrypted copy verifies, and "ServerSideCommon10" on key-derivation
		/// failure, failed verification or any exception, which is logged and not rethrown. OriPath
		/// holds up to OriPathSize paths joined by ContainerName; QFYJIndex must be 0 or 1.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[Obsolete("即将删除，不推荐使用")]
		public override string CreateLastTBFileExt(string OriPath, int OriPathSize, string ResultTBFilePath, string PubCertContent, string Extension1,
											string Extension2, int ExtensionCount, int isBase64, int QFYJIndex, string ContentConfidential, string Recipient, string Agent, string Attachment,
						 string EndorserOpinion, string EndorserMan )
		{
			try
			{
				ShowLog("加密开始...");

				//如果输入参数有误
				if ((string.IsNullOrEmpty(OriPath) || string.IsNullOrEmpty(ResultTBFilePath)))
				{
					return "输入参数有误1";
				}
				ShowLog("加密参数合法检查！...");
				//基本参数不合法
				if ((QFYJIndex < 0 || QFYJIndex > 1))
				{
					return "输入参数有误2";
				}

				//如果指定的证书文件不存在
				if (!File.Exists(PubCertContent))
				{
					ShowLog("证书不存在...");
					return "输入参数有误3";
				}

				//公钥证书中去掉-----BEGIN CERTIFICATE----- 	-----END CERTIFICATE----- 信息，转换为base64编码
				string t_PubCertContent = File.ReadAllText(PubCertContent).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", "");


				// The PEM markers and line breaks are stripped so IsCertificateValid gets only the
				// Base64 body; PubCertContent itself stays a path and is passed as such to
				// GetEncryptSK and ComFunction.GetCertContent later.
				if (!IsCertificateValid(t_PubCertContent))
				{
					ShowLog("证书无效检查...");
					return "输入参数有误6_1";
				}

				// Modes 4 to 6 treat Extension2 as a list and check each entry later; every other
				// mode requires Extension2 to name one existing file.
				if (isBase64 != 4 && isBase64 != 5 && isBase64 != 6 && !File.Exists(Extension2))
				{
					ShowLog("扩展文件不存在...");
					return "服务器端检查扩展文件不存在";
				}



				int i;
				string strCertEncrypt = "";
				string strCertName = "";
				string strCertSN = "";

				//处理原文文件名
				String[] sForFileNames = new String[OriPathSize];
				String strForFileNames = OriPath;

				// A missing separator leaves the remaining text in every later slot. For example,
				// with OriPath equal to "a" + ContainerName + "b" and OriPathSize 3, the slots
				// become "a", "b", "b".
				for (i = 0; i < OriPathSize; i++)
				{
					int nSplitLen = strForFileNames.IndexOf(ContainerName);
					if (nSplitLen > 0)
					{
						String strSplit = strForFileNames.Substring(0, nSplitLen);
						sForFileNames[i] = strSplit;
						strForFileNames = strForFileNames.Substring(nSplitLen + ContainerName.Length);
					}
					else
					{
						sForFileNames[i] = strForFileNames;
					}

				}
				ShowLog("加密文件...");
				String[] svs = new String[OriPathSize];
				String[] sks = new String[OriPathSize];
				// svks is sized with the ExtensionCount passed in, before the batch loop can lower
				// it.
				String[,] svks = new String[OriPathSize, ExtensionCount];

				String svn = "";
				String strContextVerify = "";
				String RandomSK = "";
				String tsvk = "";
				for (i = 0; i < OriPathSize; i++)
				{
					ShowLog("ContextVerify生成...");
					// Four GUIDs without hyphens give 4 × 32 = 128 hex characters, which the
					// key-derivation loop copies byte for byte into its 128-byte buffer.
					svn = System.Guid.NewGuid().ToString().Replace("-", "") + System.Guid.NewGuid().ToString().Replace("-", "") + System.Guid.NewGuid().ToString().Replace("-", "") + System.Guid.NewGuid().ToString().Replace("-", "");
					ShowLog("加密文件base64编码...");
					strContextVerify = ComFunction.HashStringNew(svn);
					ShowLog("加密文件base64编码...");
					byte[] oba = File.ReadAllBytes(sForFileNames[i]);
					RandomSK = ComFunction.HashString(oba, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
					//加密密钥			
					strCertEncrypt = GetCertEncrypt();
					String drs = AppendCertInfoToFile(strCertEncrypt);
					//验证使用
					strCertName = GetCertConext();
					ShowLog("签名证书-->" + strCertName);
					String strCertNameSN = GetCertContent(strCertName, AlvorioCAType.X509Struct.SERIALNUMBER);
					//获取提示码
					strCertSN = GetCertSN();
					// The serial numbers are compared without spaces and case, so "0a 1b" matches
					// "0A1B".
					if (IsNeedCheckGetCertSN() && strCertNameSN.Replace(" ", "").ToUpper() != strCertSN.Replace(" ", "").ToUpper())
					{
						ShowLog("公钥SN-->" + strCertNameSN + "sck中获取SN-->" + strCertSN);
						return "取证书提示码错误";
					}
					// Outside mode -1, the encryption and signing certificates must both yield a
					// subject, and the two subjects must be equal.
					if (isBase64 != -1)
					{
						//加密方也要判断是否是同一个CA证书（不是UKEY的情况）

						String strEncryptCertDN = GetCertContent(strCertEncrypt, AlvorioCAType.X509Struct.SUBJECT);
						String strDeCertDN = GetCertContent(strCertName, AlvorioCAType.X509Struct.SUBJECT);
						if (string.IsNullOrEmpty(strEncryptCertDN))
						{
							ShowLog("加密证书有误");
							return "加密证书有误";
						}
						if (string.IsNullOrEmpty(strDeCertDN))
						{
							ShowLog("解密证书有误");
							return "解密证书有误";
						}
						if (strEncryptCertDN != strDeCertDN)
						{
							ShowLog("加密DN" + strEncryptCertDN + "解密DN" + strDeCertDN);
							return "证书不匹配";
						}
					}
					// 加密时 密钥选择
					String svk = "";
					// Each branch wraps svn in sequence, feeding each GetEncryptSK output into the
					// next call: -1 uses PubCertContent; 1 uses drs; 2 uses PubCertContent then
					// drs; 3 uses Extension2, PubCertContent, then drs. Mode 0 and any value
					// outside -1 to 6 leave svk empty, which the check below rejects.
					if (isBase64 == -1)
					{
						//UKEY机制  无需加密密钥和解密
						ShowLog("基本接口");
						svk = GetEncryptSK(svn, PubCertContent);
						if (string.IsNullOrEmpty(svk))
						{
							ShowLog("加密密钥有误");
							return "加密原文有误";
						}

					}
					else if (isBase64 == 0)
					{
						ShowLog("国密标准");
					}
					else if (isBase64 == 1)
					{
						ShowLog("国家电网标准");
						ShowLog("国密加密证书:" + strCertEncrypt);
						//选择第一个
						if (string.IsNullOrEmpty(drs))
						{
							ShowLog("加密证书为空");
							return "加密证书为空";
						}
						svk = GetEncryptSK(svn, drs);

					}
					else if (isBase64 == 2)
					{
						ShowLog("双证书标准");
						//双证模式，先用随机密钥加密原文文件，然后再用第一个证书加密随机密钥，然后将加密后的密钥做为签名第二个证书时的原文
						svk = GetEncryptSK(svn, PubCertContent);

						if (string.IsNullOrEmpty(svk))
						{
							ShowLog("加密密钥有误");
							return "加密密钥有误";
						}
						ShowLog("国密证书加密证书:" + strCertEncrypt);
						//选择第一个
						if (string.IsNullOrEmpty(drs))
						{
							ShowLog("加密证书有误");
							return "加密证书有误";
						}
						svk = GetEncryptSK(svk, drs);

					}
					else if (isBase64 == 3)
					{
						ShowLog("自定义密钥扩展模式");
						//自定义扩展密钥方案
						svk = GetEncryptSK(svn, Extension2);

						if (string.IsNullOrEmpty(svk))
						{
							ShowLog("加密密钥有误");
							return "加密原文有误";
						}
						svk = GetEncryptSK(svk, PubCertContent);

						if (string.IsNullOrEmpty(svk))
						{
							ShowLog("加密密钥有误");
							return "加密密钥有误";
						}
						ShowLog("国密证书加密证书:" + strCertEncrypt);
						//选择第一个
						if (string.IsNullOrEmpty(drs))
						{
							ShowLog("加密证书有误");
							return "加密证书有误";
						}
						svk = GetEncryptSK(svk, drs);

					}
					else if (isBase64 == 4 || isBase64 == 5 || isBase64 == 6)
					{
						// Each Extension2 entry wraps svn separately; mode 4 then adds
						// PubCertContent, 5 adds PubCertContent and drs, and 6 adds drs. The
						// wrapped keys are joined by ProviderName into keylist, which becomes
						// tsvk.
						if (!string.IsNullOrEmpty(Extension2) && ExtensionCount > 0)
						{
							ShowLog("批量多密钥扩展模式" + isBase64);

							String[] sForFileNames2 = new String[ExtensionCount];
							String strForFileNames2 = Extension2;
							String keylist = "";
							// If Extension2 is "a" + ProviderName + "b" and ExtensionCount is 5,
							// pass 0 takes "a". Pass 1 finds no separator, takes "b" and sets
							// ExtensionCount to 2. The later check, and every later document, then
							// look at two slots only.
							for (int j = 0; j < ExtensionCount; j++)
							{
								int nSplitLen2 = strForFileNames2.IndexOf(ProviderName);
								if (nSplitLen2 > 0)
								{
									String strSplit = strForFileNames2.Substring(0, nSplitLen2);
									sForFileNames2[j] = strSplit;
									strForFileNames2 = strForFileNames2.Substring(nSplitLen2 + ProviderName.Length);
								}
								else
								{
									sForFileNames2[j] = strForFileNames2;
								}
								ShowLog("创建SKlist项" + sForFileNames2[j]);
								if (!File.Exists(sForFileNames2[j]))
								{
									ShowLog("扩展文件不存在...");
									return "服务器端检查扩展文件不存在";
								}
								tsvk = GetEncryptSK(svn, sForFileNames2[j]);

								if (string.IsNullOrEmpty(tsvk))
								{
									ShowLog("加密密钥有误");
									return "加密原文有误";
								}
								if (isBase64 == 4)
								{
									ShowLog("使用指定" + PubCertContent);
									tsvk = GetEncryptSK(tsvk, PubCertContent);

									if (string.IsNullOrEmpty(tsvk))
									{
										ShowLog("加密密钥有误");
										return "加密密钥有误";
									}
								}

								else if (isBase64 == 5)
								{
									ShowLog("使用指定" + PubCertContent);
									tsvk = GetEncryptSK(tsvk, PubCertContent);

									if (string.IsNullOrEmpty(tsvk))
									{
										ShowLog("加密密钥有误");
										return "加密密钥有误";
									}
									ShowLog(LocalizedResources.TextResources.GetString(6050));
									ShowLog("国密证书加密证书:" + strCertEncrypt);
									//选择第一个
									if (string.IsNullOrEmpty(drs))
									{
										ShowLog("加密证书有误");
										return "加密证书有误";
									}
									tsvk = GetEncryptSK(tsvk, drs);
								}
								else if (isBase64 == 6)
								{
									ShowLog(LocalizedResources.TextResources.GetString(6070));
									ShowLog("国密证书加密证书:" + strCertEncrypt);
									//选择第一个
									if (string.IsNullOrEmpty(drs))
									{
										ShowLog("加密证书有误");
										return "加密证书有误";
									}
									tsvk = GetEncryptSK(tsvk, drs);
								}
								keylist += tsvk;
								if (j != ExtensionCount - 1)
								{
									keylist += ProviderName;

								}

								svks[i, j] = tsvk;
								if (nSplitLen2 < 0)
								{
									ExtensionCount = j + 1;
									break;
								}
							}
							tsvk = keylist;
						}
					}

					// Single-key modes keep svk per document. Batch modes require every slot up to
					// ExtensionCount to be filled; with ExtensionCount 0 or an empty Extension2
					// nothing is checked here.
					if (isBase64 != 4 && isBase64 != 5 && isBase64 != 6)
					{
						if (string.IsNullOrEmpty(svk))
						{
							ShowLog("加密密钥加密模式" + isBase64 + "加密原文有误");
							return "加密原文有误";
						}
						sks[i] = svk;
						tsvk = svk;
					}
					else
					{
						for (int j = 0; j < ExtensionCount; j++)
						{
							if (string.IsNullOrEmpty(svks[i, j]))
							{
								ShowLog("加密密钥加密模式" + isBase64);
								return "服务器端检查扩展文件不存在";
							}
						}
					}
					svs[i] = svn;

				}


				ShowLog("加密原文文件创建...");
				//如果指定的结果文件存在，则删除
				if (File.Exists(ResultTBFilePath))
				{
					ShowLog("删除文件...");
					try
					{
						File.Delete(ResultTBFilePath);
					}
					catch (Exception e)
					{
						ShowLog(LocalizedResources.TextResources.GetString(2220));
						ShowLog("删除文件" + e.Message + "堆栈" + e.StackTrace);
						return "删除文件失败";
					}
				}
				// For ResultTBFilePath "out.tb" the side file is "out.tb.raw". It receives the
				// same Base64 cipher text as the result, and only its hash is kept.
				String ResultTBFileRawPath = ResultTBFilePath + ".raw";
				FileStream fs = File.Open(ResultTBFilePath, FileMode.Create, FileAccess.Write);
				FileStream fs1 = File.Open(ResultTBFileRawPath, FileMode.Create, FileAccess.Write);
				ShowLog("写扩展1...");
				WriteUtf8(fs, "<tin>");
				WriteUtf8(fs, "<FileInfo>");
				WriteXmlSection(fs, LocalizedResources.TextResources.GetString(2520), ContentConfidential);
				WriteXmlSection(fs, LocalizedResources.TextResources.GetString(2550), Recipient);
				WriteXmlSection(fs, LocalizedResources.TextResources.GetString(2610), strCertSN);
				String iVerify = string.Format("ServerSideCommon13", new object[0]);
				ShowLog(iVerify);
				WriteUtf8(fs, "</FileInfo>");
				IntPtr srv = IntPtr.Zero;

				ShowLog("处理签名包");
				// Tries the primary provider type with no flags, then new-keyset, machine-keyset
				// and silent flags, and only then the fallback provider type. The outcome is
				// checked through the derived keys below.
				if (!CryptAcquireContextW(ref srv, null, null, PrimaryProviderType, 0u) && !CryptAcquireContextW(ref srv, null, null, PrimaryProviderType, AcquireFlagNewKeyset) && !CryptAcquireContextW(ref srv, null, null, PrimaryProviderType, AcquireFlagMachineKeyset) && !CryptAcquireContextW(ref srv, null, null, PrimaryProviderType, AcquireFlagSilent))
				{
					CryptAcquireContextW(ref srv, null, null, FallbackProviderType, AcquireFlagSilent);
				}
				ShowLog("处理签名包2");
				IntPtr hashData = IntPtr.Zero;
				IntPtr ridata = IntPtr.Zero;
				//加密密钥
				IntPtr[] hashs = new IntPtr[OriPathSize];
				// Each document gets its own key, derived from a hash of the full 128-byte buffer
				// holding its svn. The hash object is destroyed right after derivation. A failed
				// derivation releases the context, closes both streams and returns the generic
				// failure text.
				for (int i1 = 0; i1 < OriPathSize; i1++)
				{
					CryptCreateHash(srv, HashAlgorithmId, 0, 0, ref hashData);
					byte[] keyBytes = new byte[128];
					for (int j = 0; j < svs[i1].Length; j++)
					{
						keyBytes[j] = (byte)svs[i1][j];
					}
					CryptHashData(hashData, keyBytes, (uint)keyBytes.Length, (uint)0);
					bool keyDerived = CryptDeriveKey(srv, KeyAlgorithmId, hashData, 0, ref ridata);
					CryptDestroyHash(hashData);
					if (!keyDerived)
					{
						if (srv != IntPtr.Zero)
						{
							CryptReleaseContext(srv, 0);
						}
						fs.Close();
						fs1.Close();
						return "ServerSideCommon10";
					}
					hashs[i1] = ridata;
				}

				for (i = 0; i < OriPathSize; i++)
				{

					//写原文，内容加密后再base64编码
					if (i > 0)
					{
						WriteUtf8(fs, ContainerName);
					}
					// Each read takes 768 bytes into a 777-byte buffer, and 777 is the capacity
					// passed to CryptEncrypt. When encryption leaves a chunk at 768 bytes, it
					// encodes to exactly 1024 characters with no '=' padding, so consecutive
					// chunks join into one continuous Base64 text that fits in the 1200-byte
					// encodedBuffer.
					int nBufferReadSize = 777;
					Byte[] readBuffer = new Byte[nBufferReadSize];
					Byte[] encodedBuffer = new Byte[1200];
					int readLength, totalRead;
					readLength = totalRead = 0;
					long fileLength = new FileInfo(sForFileNames[i]).Length;

					FileStream FileWriteStream = File.Open(sForFileNames[i], FileMode.Open, FileAccess.Read, FileShare.Read);
					while (totalRead < fileLength)
					{
						readLength = FileWriteStream.Read(readBuffer, 0, 768);
						if (readLength == 0)  // 文件已经读取完成
						{
							break;
						}
						totalRead += readLength;

						// Only the chunk that reaches the file length is encrypted with Final set
						// to true, which closes the cipher state for that document's key.
						if (totalRead < fileLength)
						{
							CryptEncrypt(hashs[i], IntPtr.Zero, false, 0, readBuffer, ref readLength, nBufferReadSize);
						}
						else
						{
							CryptEncrypt(hashs[i], IntPtr.Zero, true, 0, readBuffer, ref readLength, nBufferReadSize);
						}

						readLength = ComFunction.Base64Enc(readBuffer, encodedBuffer, readLength);
						fs.Write(encodedBuffer, 0, readLength);

						fs1.Write(encodedBuffer, 0, readLength);
					}
					FileWriteStream.Close();

				}
				fs1.Close();

				if (ridata != IntPtr.Zero)
					CryptDestroyKey(ridata);

				if (srv != IntPtr.Zero)
					CryptReleaseContext(srv, 0);
				WriteUtf8(fs, "<VerboseBlock>");
				ShowLog("写签名");
				WriteUtf8(fs, "<FileBlock>");

				String[] ssvn = new String[OriPathSize];

				string temp = "";
				// Signatures are written in document order, separated by ContainerName, and also
				// gathered into temp; temp is hashed for FileBlocklenth and reused in certHashStr.
				for (i = 0; i < OriPathSize; i++)
				{
					if (i > 0)
					{
						temp += ContainerName;
						WriteUtf8(fs, ContainerName);
					}

					ssvn[i] = SignFileSha1(sForFileNames[i].ToString(), (short)QFYJIndex);
					temp += ssvn[i];
					WriteUtf8(fs, ssvn[i]);


				}
				WriteUtf8(fs, "</FileBlock>");
				String strTemp = ComFunction.HashString(temp);
				WriteXmlSection(fs, "FileBlocklenth", strTemp);
				String strTempDN = ComFunction.GetCertContent(PubCertContent);
				WriteXmlSection(fs, "SignCertDN", strTempDN);
				WriteXmlSection(fs, "EnCert", strCertEncrypt);
				WriteXmlSection(fs, "SignCert", strCertName);
				WriteUtf8(fs, "<EnSessionKey>");
				// tsvk holds the wrapped key, or key list, produced on the last pass of the key
				// loop, so its hash in EnSessionKeylenth matches what is written here.
				WriteUtf8(fs, tsvk);
				WriteUtf8(fs, "</EnSessionKey>");

				String strSk = ComFunction.HashString(tsvk);
				WriteXmlSection(fs, "EnSessionKeylenth", strSk);
				WriteXmlSection(fs, LocalizedResources.TextResources.GetString(3356), Agent);
				WriteXmlSection(fs, LocalizedResources.TextResources.GetString(3380), Attachment);
				String strCertUnitName = GetCertUnitName();
				WriteXmlSection(fs, "TempCertName", strCertUnitName);

				// The 14-digit local timestamp is hashed with the machine code for LocalMAC, with
				// EndorserOpinion for SignTimeStamp, and with EndorserMan at the end, so these
				// fields share one signing time.
				DateTime dtt = DateTime.Now;
				String signtime = dtt.ToString("yyyyMMddHHmmss");
				WriteXmlSection(fs, "TimeStamp", signtime);
				String currentMachinecode = GetCurrentMachineKey();
				WriteXmlSection(fs, "MachineNumber", currentMachinecode);
				WriteXmlSection(fs, "LocalMAC", ComFunction.HashString(signtime + currentMachinecode));
				WriteXmlSection(fs, LocalizedResources.TextResources.GetString(3550), EndorserOpinion);
				String strSorSigndata = ComFunction.HashString(signtime + EndorserOpinion);
				WriteXmlSection(fs, "SignTimeStamp", strSorSigndata);
				// strContextVerify and RandomSK keep the values from the last document processed:
				// the hash of its svn and the SHA-1 of its bytes.
				String strVerifyData = strContextVerify + LocalizedResources.TextResources.GetString(3594) + RandomSK;
				WriteXmlSection(fs, LocalizedResources.TextResources.GetString(3604), strVerifyData);
				// The raw file must be hashed before it is deleted; it is fully written because
				// fs1 was closed after the encryption loop.
				String strRawHash = ComFunction.HashFile(ResultTBFileRawPath, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
				File.Delete(ResultTBFileRawPath);
				WriteXmlSection(fs, LocalizedResources.TextResources.GetString(3672), strRawHash);
				WriteXmlSection(fs, LocalizedResources.TextResources.GetString(3686), LocalizedResources.TextResources.GetString(3706));
				String fieldSeparator = LocalizedResources.TextResources.GetString(3714);
				// The raw hash, joined signatures, Agent, Attachment and unit name are joined by
				// the separator text, and the whole is encrypted with EncryptStr before being
				// stored in the PKI section.
				String certHashStr = strRawHash + fieldSeparator + temp + fieldSeparator + Agent + fieldSeparator + Attachment + fieldSeparator + strCertUnitName + LocalizedResources.TextResources.GetString(3720);
				String strEncryptCertHASH = EncryptStr(LocalizedResources.TextResources.GetString(3754), certHashStr);
				WriteXmlSection(fs, "PKI", strEncryptCertHASH);//密文
				WriteXmlSection(fs, LocalizedResources.TextResources.GetString(3804), "ServerSideCommon10");
				WriteXmlSection(fs, LocalizedResources.TextResources.GetString(3824), EndorserMan);
				String strSignData = ComFunction.HashString(signtime + "ServerSideCommon10" + EndorserMan);
				WriteXmlSection(fs, LocalizedResources.TextResources.GetString(3850), strSignData);

				WriteUtf8(fs, "</tin>");

				fs.Flush();
				fs.Close();
				ShowLog("写原文Block");
				iVerify = string.Format("ServerSideCommon14", new object[0]);
				ShowLog(iVerify);

				string[] AllRawPath = new string[OriPathSize];
				string AllRawPathList = "";
				string AllRawKeyList = "";
				// Decrypted copies go to paths such as "out.tb0raw" and "out.tb1raw". The path
				// list and the svn key list are both joined by ContainerName, in the same order as
				// the documents.
				for (int allraw = 0; allraw < OriPathSize; allraw++)
				{
					string raws = ResultTBFilePath + allraw + "raw";
					AllRawPath[allraw] = raws;
					AllRawPathList += raws;
					AllRawKeyList += svs[allraw];
					if (allraw != OriPathSize - 1)
					{
						AllRawPathList += ContainerName;
						AllRawKeyList += ContainerName;
					}
				}
				if (DecryptFileEx(ResultTBFilePath, AllRawPathList, AllRawKeyList, OriPathSize, null))
				{
					iVerify = string.Format("ServerSideCommon16", new object[0]);
					ShowLog(iVerify);
					string fileexits = "";
					// Each decrypted copy is checked against its signature and deleted when the
					// check passes. Success requires every document to pass.
					bool allVerified = true;
					for (int verifyIndex = 0; verifyIndex < OriPathSize; verifyIndex++)
					{
						fileexits = FileVerify(AllRawPath[verifyIndex], strCertName, ssvn[verifyIndex].ToString(), (short)QFYJIndex, null, 0, 1);
						if (fileexits == LocalizedResources.TextResources.GetString(4400))
						{   //密钥正确删除原文
							File.Delete(AllRawPath[verifyIndex]);
						}
						else
						{
							allVerified = false;
						}
					}
					// With OriPathSize 0 the loop never runs and fileexits stays "", so this check
					// fails and the generic failure text is returned.
					if (allVerified && fileexits == LocalizedResources.TextResources.GetString(4400))
					{
						iVerify = string.Format("ServerSideCommon12", new object[0]);
						ShowLog(iVerify);
						return LocalizedResources.TextResources.GetString(4400);
					}

				}
				ShowLog("加密失败");
			}
			catch (Exception ex)
			{
				ShowLog(LocalizedResources.TextResources.GetString(4448) + ex.Message + "堆栈" + ex.StackTrace);
			}

			// Reached after a failed decryption, a failed verification or any caught exception.
			return "ServerSideCommon10";
		}
	}
}
