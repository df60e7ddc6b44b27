/*
 * Builds an encrypted bid file from a source file and writes it as a UTF-8 XML document. It
 * returns "1" on success, "0" on failure, or a TC80xx code for a specific rejection. After
 * checking inputs and certificates, it creates a random session key and wraps it with the
 * tenderer's certificate, the bidder's key, or both in either order. It then encrypts the source
 * in chunks with a 3DES key derived through CryptoAPI and writes Base64 ciphertext plus metadata
 * nodes, many of them 3DES-encrypted with a key derived from strBiaoDuanNo. Before reporting
 * success it decrypts its own output and verifies the signature; the no-encryption mode is handed
 * to CreateLastTBFileNoEnCryt instead.
 */
using System;
using System.IO;
using System.Timers;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using AlvorioServiceSecurity;
using System.Web.Services.Protocols;
using System.Management;
using System.Runtime.InteropServices;
using System.Net.Sockets;

namespace NorvoBex
{
	internal abstract partial class CommonCA:CaContracts.TbFileBuilder
	{
		/// <summary>
		/// 创建生成标书
		/// </summary>
		/// <param name="strOrgFilePath">需要加密的投标文件路径</param>
		/// <param name="strTBFilePath">生成的投标路径</param>
		/// <param name="strCertPath">招标文件中提供的加密证书</param>
		/// <param name="intCryptType">加密类型 -1代表使用招标人证书加密</param>
		/// <param name="strBiaoDuanNo">标段号</param>
		/// <param name="strBiaoDuanName"> 标段名称</param>
		/// <param name="nDigest">摘要算法类型</param>
		/// <param name="TBFileGuid">招标文件唯一标识信息</param>
		/// <param name="FileGLGuid">投标文件关联唯一标识</param>
		/// <param name="strVersion">投标文件商务标和技术标版本一致性验证的版本号字符串</param>
		/// <param name="strFileType">生成投标文件的类型</param>
		/// <param name="strSoftVersion">工具版本号</param>
		/// <returns>
		/// 1 生成标书成功；0 生成标书失败；TC8000 等代表对应的错误码
		/// </returns>
		[System.Obsolete("即将删除，不推荐使用")]
		public override string CreateLastTBFile_3DES(string strOrgFilePath, string strTBFilePath,
			string strCertPath, int intCryptType,
			short nDigest, string TBFileGuid
			, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strFileType)
		{
			// Exceptions raised anywhere below are logged and turn into "0", while the explicit
			// TC-code returns leave the method directly.
			try
			{
				ShowLog("函数：CreateLastTBFile,DLL:NorvoBex");

				ShowLog("准备判断文件是否有效");
				ShowLog("文件路径：\r\n"+strOrgFilePath);

				// 判断文件是否有效
				string strMsg;

				string strSignCert = "";
				string strCertificate = "";
				string strEnCertificate = "";

				// Both paths are required, while strCertPath is checked separately below by file
				// existence.
				if ( string.IsNullOrEmpty(strOrgFilePath) ||
					string.IsNullOrEmpty(strTBFilePath) )
				{
					return "TC8000";
				}

				ShowLog("准备判断nDigest是否有效");
				// Only digest types 0 and 1 are accepted; for example nDigest = 2 returns "TC8001"
				// before any file is opened.
				if (nDigest < 0 || nDigest > 1)
				{
					return "TC8001";
				}


				// 获得招标人加密证书公钥
				if (!System.IO.File.Exists(strCertPath))
				{
					ShowLog("招标人加密证书路径不存在，加密失败！");
					return "TC8002";
				}
				// Removing the PEM markers and line breaks leaves only the Base64 body, which is
				// later stored encrypted as ZBREncryptPublicKey. The certificate file must exist
				// in every mode, including ones that never wrap with it, because TC8002 is checked
				// first.
				string strZBCert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", "");

				// The tenderer certificate is validated only in modes that may wrap with it, so
				// the no-encryption and bidder-only modes skip IsCheckZBCert.
				if (intCryptType != (int)AlvorioCAType.EpCreateTBFileCryptType.UseNoEncrypt &&
					intCryptType != (int)AlvorioCAType.EpCreateTBFileCryptType.UseTBCertEncrypt)
				{
					if ( ! IsCheckZBCert( strZBCert ) )
					{
						return "TC8003";
					}
				}

				string strRKey;

				// 获得随机密钥
				ShowLog("准备生成原始SK");
				// Four GUIDs without dashes give 4 × 32 = 128 hex characters. Its hash goes into
				// OrgHash, and the raw string is reused for the self-decryption check at the end.
				strRKey = Guid.NewGuid().ToString().Replace("-","") +
					Guid.NewGuid().ToString().Replace("-","") +
					Guid.NewGuid().ToString().Replace("-","") +
					Guid.NewGuid().ToString().Replace("-","");

				// 生成随机密钥hash
				string strRKeyHash;
				ShowLog("准备生成SKhash");
				strRKeyHash = ComFunction.HashStringNew(strRKey);
				ShowLog("准备生成不加密投标文件hash");
					// 生成不加密投标文件hash
				FileStream fs = new FileStream(strOrgFilePath, FileMode.Open, FileAccess.Read);
				// This SHA1 of the plaintext source is later joined with the session-key hash in
				// the OrgHash node.
				string strOrgFileHash = ComFunction.Hash(fs, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
				fs.Close();
				
				UpdateProgressBar("准备SK....",5);


				// 用公钥加密密钥
				string strRKeyEnct = "";
				ShowLog("准备生成加密后SK");

				ShowLog("标书生成采用加密次数为" + intCryptType.ToString());

				string strDocCertPath;
				strDocCertPath = System.Windows.Forms.Application.StartupPath;
				// CertContent.txt is deleted before the key is wrapped, so any copy found at the
				// final check was written during this run. The two-layer modes compare that copy
				// with the encryption certificate and return TC8014 on a mismatch.
				strDocCertPath += "\\NorvoBex\\CertContent.txt";
				try
				{
					// 删除文件
					if (System.IO.File.Exists(strDocCertPath))
					{
						System.IO.File.Delete(strDocCertPath);
					}
				}
				catch (System.Exception)
				{
					ShowLog("删除CertContent.txt失败,生成投标文件失败");
					return "TC8005";
				}

				// 用加密证书加密的时候，判断签名、加密证书是否一致
				strEnCertificate = GetCertEncrypt();
				strSignCert = GetCertConext();
				ShowLog("本次使用签名证书为:" + strSignCert);

				// When IsNeedCheckGetCertSN requires it, the serial parsed from the signing
				// certificate must match the one reported by GetCertSN, ignoring spaces and case.
				// strGetedSN is also written encrypted as UserIdentifier.
				string strSN = GetCertContent(strSignCert, AlvorioCAType.X509Struct.SERIALNUMBER);
				string strGetedSN = GetCertSN();
				if (IsNeedCheckGetCertSN() )
				{
					if (strSN.Replace(" ","").ToUpper() != strGetedSN.Replace(" ","").ToUpper())
					{
						ShowLog("签名证书中还原出的签名证书序列号为：" + strSN + "\r\n通过CA接口获取到的签名证书序列号为：" + strGetedSN);
						return "TC8006";
					}
				}

				

				// For every mode other than -1, the encryption and signing certificates must both
				// yield a non-empty subject, and the two subjects must be identical.
				if (intCryptType != -1)
				{
					string strSubject1 = GetCertContent(strEnCertificate, AlvorioCAType.X509Struct.SUBJECT);
					string strSubject2 = GetCertContent(strSignCert, AlvorioCAType.X509Struct.SUBJECT);

					if ( string.IsNullOrEmpty(strSubject1) )
					{
						ShowLog("通过加密证书公钥返回单位名称异常！（证书格式/内容异常）");
						return "TC8007";
					}

					if ( string.IsNullOrEmpty(strSubject2) )
					{
						ShowLog("通过签名证书公钥返回单位名称异常！（证书格式/内容异常）");
						return "TC8008";
					}

					if (strSubject1 != strSubject2)
					{
						ShowLog("加密证书与签名证书单位名称不一致，加密证书中还原出的单位名称为：" + strSubject1 + "\r\n签名证书中还原出的单位名称为：" + strSubject2);
						return "TC8009";
					}
				}


				// Each branch fills strRKeyEnct, which is written as DigitalEnvelope. Bidder-side
				// wrapping is confirmed by a GetDecryptSK round trip, while tenderer-side wrapping
				// is only checked for an empty result.
				if (intCryptType == (int)AlvorioCAType.EpCreateTBFileCryptType.UseZBCertEncrypt )
				{
					ShowLog("采用招标人证书1重加密");
					strRKeyEnct = GetEncryptSK(strRKey, strCertPath);
					if ( string.IsNullOrEmpty(strRKeyEnct) )
					{
						ShowLog("招标人证书公钥加密失败");
						return "TC8010";
					}
				}
				else if (intCryptType == (int)AlvorioCAType.EpCreateTBFileCryptType.UseNoEncrypt)
				{
					// 不需要加密的话,直接转向生成不加密投标文件的函数
					return CreateLastTBFileNoEnCryt(strOrgFilePath, strTBFilePath, strCertPath,
										nDigest, TBFileGuid
										, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strFileType, strSoftVersion);
				}
				else if (intCryptType == (int)AlvorioCAType.EpCreateTBFileCryptType.UseTBCertEncrypt)
				{
					ShowLog("采用投标人锁1重加密");
					strRKeyEnct = GetEncryptSK(strRKey, "");

					ShowLog("准备进行对一次加密SK后的数据进行解密");
					string strTmpRKey = GetDecryptSK(strRKeyEnct);

					if (strTmpRKey != strRKey)
					{
						ShowLog("解密后数据与源数据不一致，生成投标文件失败");
						return "TC8012";
					}
				}
				else if (intCryptType == (int)AlvorioCAType.EpCreateTBFileCryptType.UseBiaoCertAndTbCertEncrypt)
				{
					ShowLog("采用先招标人加密，然后投标人加密 的2重方式");
					// The tenderer layer's output is kept in strTmpRKey, so the bidder layer's
					// round trip is compared against that intermediate value rather than the raw
					// key.
					string strTmpRKey = strRKeyEnct = GetEncryptSK(strRKey, strCertPath);
					if (string.IsNullOrEmpty(strRKeyEnct))
					{
						ShowLog("招标人证书公钥加密失败");
						return "TC8010";
					}
					strRKeyEnct = GetEncryptSK(strRKeyEnct, "");

					ShowLog("准备进行对第二次加密SK后的数据进行解密");
					string strDecSK = GetDecryptSK(strRKeyEnct);
					if (strDecSK != strTmpRKey)
					{
						ShowLog("解密后数据与源数据不一致，生成投标文件失败");
						return "TC8012";
					}
				}
				else if (intCryptType == (int)AlvorioCAType.EpCreateTBFileCryptType.UseTbCertAndBiaoCertEncrypt)
				{
					string strTmpRKey = "";
					ShowLog("采用先投标人加密，然后招标人加密 的2重方式");

					// The order is reversed here: the bidder layer is applied first and checked
					// against the raw key, and then the tenderer certificate wraps the result.
					strTmpRKey = strRKeyEnct = GetEncryptSK(strRKey, "");
					ShowLog("准备进行对第一次投标人加密SK后的数据进行解密");
					string strDecSK = GetDecryptSK(strTmpRKey);
					if (strDecSK != strRKey)
					{
						ShowLog("对第一次投标人加密SK后的数据进行解密后数据与源数据不一致，生成投标文件失败");
						return "TC8012";
					}

					strRKeyEnct = GetEncryptSK(strRKeyEnct, strCertPath);
					if (string.IsNullOrEmpty(strRKeyEnct))
					{
						ShowLog("招标人证书公钥加密失败");
						return "TC8010";
					}
				}
				UpdateProgressBar("原文数据加密中，请稍候....", 10);
			
				//
				// 按照文件格式进行保存
				//
				
				strMsg = string.Format("准备打开要创建的投标文件", new System.Object[0]);
				ShowLog(strMsg);

				// Any existing output file is removed first, and a failed delete gives TC8013.
				if (System.IO.File.Exists(strTBFilePath))
				{
					ShowLog("投标文件存在，先删除！");
					
					// 删除文件
					try
					{
						System.IO.File.Delete(strTBFilePath);
					}
					catch (System.Exception ex)
					{
						ShowLog("删除失败");
						ShowLog("生成投标文件失败" + ex.Message + "\r\n" + ex.StackTrace);
						return "TC8013";
					}
				}

				// The .tmp file receives exactly the Base64 text written inside Cryptograph, so
				// its SHA1 can later become the Ehash node.
				string strTBFilePathTemp = strTBFilePath + ".tmp";
				
				//打开投标文件
				System.IO.FileStream fsFStream = System.IO.File.Open(strTBFilePath, System.IO.FileMode.Create, 
					System.IO.FileAccess.Write );
				System.IO.FileStream fsTmpFStream = System.IO.File.Open(strTBFilePathTemp, System.IO.FileMode.Create, 
					System.IO.FileAccess.Write );

				//生成投标文件内容
				string strKey3DES;
				if (string.IsNullOrEmpty(strBiaoDuanNo))
				{
					ShowLog("标段编号不存在！！");
					return "TC8016";	//标段编号为空
				}

				// strKey3DES is the MD5 of the section number, which therefore must be non-empty
				// (TC8016). This key encrypts every value passed to WriteXMLNode_3DES.
				strKey3DES = ComFunction.GetMD5(strBiaoDuanNo);

				ShowLog("准备写入头部");
				WriteFileStr( fsFStream, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" );
				WriteFileStr( fsFStream, "<TBFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n" );

				WriteXMLNode_3DES( fsFStream, "UseZBFileGuid", ComFunction.Encrypt3DES(TBFileGuid, strKey3DES ));
				WriteXMLNode( fsFStream, "FileGLGuid", FileGLGuid);
				


				ShowLog("写入UserIdentifier");
				WriteXMLNode_3DES(fsFStream, "UserIdentifier", ComFunction.Encrypt3DES(strGetedSN, strKey3DES));

				strMsg = string.Format( "准备写入原始投标文件加密内容Cryptograph" , new System.Object[] {} );
				ShowLog( strMsg );
				WriteFileStr( fsFStream, "<Cryptograph>" );

				// 对原文进行加密
				IntPtr hProv = System.IntPtr.Zero;
				ShowLog("准备连接缺省的CSP");
				// Context acquisition tries, in turn, the default Schannel RSA key set, a new key
				// set, the machine key set and a verify-only context. As a last resort it tries a
				// verify-only DH Schannel context, whose result goes unchecked here.
				if (!CryptAcquireContext(ref hProv, null, null, PROV_RSA_SCHANNEL, 0))
				{
					if (!CryptAcquireContext(ref hProv,null,null,PROV_RSA_SCHANNEL, CRYPT_NEWKEYSET))
					{
						if (!CryptAcquireContext(ref hProv,null,null,PROV_RSA_SCHANNEL, CRYPT_MACHINE_KEYSET))
						{
							if (!CryptAcquireContext(ref hProv, null, null, PROV_RSA_SCHANNEL, CRYPT_VERIFYCONTEXT))
							{
								CryptAcquireContext(ref hProv, null, null, PROV_DH_SCHANNEL, CRYPT_VERIFYCONTEXT);
							}
						}
					}
				} 

				ShowLog("准备从散列表派生密钥");
				System.IntPtr hHash = System.IntPtr.Zero;
				System.IntPtr hKey = System.IntPtr.Zero;

				// The 3DES key is derived from a SHA1 hash over a 128-byte buffer holding each key
				// character as one byte; 128 hex characters fill it exactly. A decryptor must
				// repeat the same derivation from the same string.
				CryptCreateHash(hProv, CALG_SHA1, 0, 0, ref hHash);

				byte[] SessionKey = new byte[128];
				for (int i = 0; i < strRKey.Length; i++)
				{
					SessionKey[i] = (byte)strRKey[i];
				}
				CryptHashData(hHash, SessionKey, (uint)SessionKey.Length, 0);
				CryptDeriveKey(hProv, CALG_3DES, hHash, 0, ref hKey);
				CryptDestroyHash(hHash);
				// If no key handle was produced, the context, both open streams and both paths are
				// passed to AbandonTBFile with "0", and its result is returned.
				if (hKey == System.IntPtr.Zero)
				{
					return AbandonTBFile(hProv, fsFStream, fsTmpFStream, strTBFilePathTemp, strTBFilePath, "0");
				}

				// 密钥、源数据
				int MAXDATALEN = 777;
				// Each read takes up to 768 plaintext bytes into this 777-byte buffer, leaving
				// room for the final block's padding (at most 768 + 8 = 776). desdata at 1200
				// bytes holds the Base64 text of a 776-byte chunk, which is 1036 characters.
				byte[] data = new byte[MAXDATALEN];

				byte[] desdata = new byte[1200];

				// 当前已加密的数据长度
				int len = 0;
				int encdatalen = 0;

				// 原始投标文件长度
				long filelen = new System.IO.FileInfo(strOrgFilePath).Length;

				UpdateProgressBar("正在生成加密信息，请稍候....", 20);
				// 创建文件流
				System.IO.FileStream inStream = System.IO.File.Open(strOrgFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
				

				int nLoop = 0;
				do 
				{
					// 768 is a multiple of the 8-byte 3DES block, so intermediate chunks encrypt
					// without any change in length.
					len = inStream.Read(data, 0, 768);

					if (len == 0)
					{
						break;
					}

					encdatalen = encdatalen + len;

					// 密文数据

					// 如果不是全部
					if (encdatalen < filelen)
					{
						// The final flag is passed only once the running total reaches the file
						// length, so padding is added once. For a 2000-byte file the reads are
						// 768, 768 and 464; the third has encdatalen = 2000 and passes true, and
						// 464 grows to 472.
						CryptEncrypt( hKey, System.IntPtr.Zero, false, 0, data, ref len, MAXDATALEN);
						
					}
					else
					{
						CryptEncrypt( hKey, System.IntPtr.Zero, true, 0, data, ref len, MAXDATALEN);
					}

					// Each chunk is Base64-encoded separately and the pieces are concatenated. A
					// full 768-byte chunk gives 1024 characters with no '=' padding, so '=' can
					// appear only at the end.
					len = ComFunction.Base64Enc(data, desdata, len);

					// 写入文件中
					fsFStream.Write(desdata, 0, len);
					fsTmpFStream.Write(desdata, 0, len);

					// Progress is mapped onto 20–90% and refreshed every 50 chunks; halfway
					// through the file it shows 0.5 × 70 + 20 = 55.
					decimal strpersent = encdatalen * 70.0m / filelen + 20;
					if (nLoop % 50 == 0)
					{
						UpdateProgressBar("正在生成加密信息，请稍候.... " + strpersent.ToString().Split('.')[0] + "%", strpersent);
					}
					nLoop++;
				} while (encdatalen < filelen);

				inStream.Close();
				// The temp stream is closed before it is hashed below, while the main stream stays
				// open for the remaining nodes.
				fsTmpFStream.Close();

				if (hKey != System.IntPtr.Zero)
				{
					CryptDestroyKey(hKey);
				}
				if (hProv != System.IntPtr.Zero)
				{
					CryptReleaseContext(hProv, (uint)0);
				}

				WriteFileStr( fsFStream, "</Cryptograph>\r\n" );

				UpdateProgressBar("正在生成其他信息，请稍候.... 90%", 90);
				// 保存数字签名
				strMsg = string.Format( "准备写入原始投标文件数字签名TBFileDigitalSignal" , new System.Object[] {} );
				ShowLog( strMsg );
				UpdateProgressBar("正在对原文进行签名，请稍候.... 92%", 92);
				// 签名
				ShowLog( "签名文件路径：\r\n" + strOrgFilePath );
				string strSignData = "";

				// The signature covers the plaintext source, not the ciphertext. It is stored as
				// TBFileDigitalSignal with its hash in ETBFileDigitalSignalHash.
				strSignData = SignFile( strOrgFilePath, nDigest);
				
				WriteXMLNode( fsFStream, "TBFileDigitalSignal", strSignData );
				string strOrgHashEncSign = ComFunction.HashString(strSignData);
				WriteXMLNode( fsFStream, "ETBFileDigitalSignalHash",strOrgHashEncSign );

				WriteXMLNode_3DES( fsFStream, "ZBREncryptPublicKey", ComFunction.Encrypt3DES(strZBCert,strKey3DES) );
				WriteXMLNode_3DES( fsFStream, "TBREncryptPublicKey", ComFunction.Encrypt3DES(strEnCertificate, strKey3DES) );
				WriteXMLNode_3DES( fsFStream, "TBRPublicKey", ComFunction.Encrypt3DES(strSignCert, strKey3DES) );

				WriteXMLNode( fsFStream, "DigitalEnvelope", strRKeyEnct );

				string strEDigitalEnvelopeHash = ComFunction.HashString(strRKeyEnct);
				WriteXMLNode( fsFStream, "EDigitalEnvelopeHash", strEDigitalEnvelopeHash );

				WriteXMLNode_3DES( fsFStream, "BiaoDuanNo", ComFunction.Encrypt3DES(strBiaoDuanNo,strKey3DES));
				WriteXMLNode_3DES( fsFStream, "BiaoDuanName", ComFunction.Encrypt3DES(strBiaoDuanName,strKey3DES));

				string strUnitName = GetCertUnitName();
				string strUnitName3DES = ComFunction.Encrypt3DES(strUnitName,strKey3DES);

				WriteXMLNode_3DES( fsFStream, "UnitName", strUnitName3DES);

				// The creation time is hashed together with the machine key, the version, and the
				// file type plus software version. This links each of those plain nodes to the
				// encrypted CreateData value.
				string strCreateData = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
				string strCreateData3DES = ComFunction.Encrypt3DES(strCreateData,strKey3DES);
				WriteXMLNode_3DES( fsFStream, "CreateData", strCreateData3DES);

				string strMachineKey = GetCurrentMachineKey();
				string strCreateData3DES_md5 = ComFunction.Encrypt3DES(strMachineKey,strKey3DES);
				WriteXMLNode_3DES( fsFStream, "MachineKey", strCreateData3DES_md5);

				string strHashData = strCreateData+strMachineKey;
				strHashData = ComFunction.HashString(strHashData);
				WriteXMLNode( fsFStream, "MachineKeyHash", strHashData );

				WriteXMLNode( fsFStream, "Version", strVersion );	

				strHashData = strCreateData+strVersion;
				strHashData = ComFunction.HashString(strHashData);
				WriteXMLNode( fsFStream, "VersionHash", strHashData );

				// OrgHash joins the session-key hash and the plaintext SHA1 with "★★★" between
				// them.
				string strFileHash = strRKeyHash + "★★★" + strOrgFileHash;
				WriteXMLNode( fsFStream, "OrgHash", strFileHash );

				UpdateProgressBar("正在对密文进行Hash，请稍候.... 94%", 94);
				// Ehash covers only the ciphertext text from the temp file, not the XML around it,
				// and the temp file is deleted right after.
				string strTBFileHash = ComFunction.HashFile(strTBFilePathTemp, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
				// 去掉临时文件
				System.IO.File.Delete(strTBFilePathTemp);

				// 生成投标文件
				WriteXMLNode( fsFStream, "Ehash", strTBFileHash );
				WriteXMLNode( fsFStream, "SoftName", "belrevio" );

				var key = "CHECKNO_KEY_PLACEHOLDER";
				// CheckNo joins Ehash, the signature, section number, section name, unit name and
				// key with underscores, then passes the result through EncryptStr with the same
				// key.
				string strKeyData2 = strTBFileHash + "_" + strSignData + "_"  +
					strBiaoDuanNo + "_" + strBiaoDuanName + "_" + 
					strUnitName + "_" + key;

				// 使用XOR异或加密
				string strCheckNo = EncryptStr(key, strKeyData2);
				WriteXMLNode( fsFStream, "CheckNo", strCheckNo);
				WriteXMLNode( fsFStream, "FileType", strFileType );
				WriteXMLNode( fsFStream, "SoftVersion", strSoftVersion );	
				strHashData = strCreateData+strFileType+strSoftVersion;
				strHashData = ComFunction.HashString(strHashData);
				WriteXMLNode( fsFStream, "SoftVersionHash", strHashData );

				WriteFileStr( fsFStream, "</TBFile>" );

				fsFStream.Flush();
				fsFStream.Close();

				ShowLog("加密后投标文件已生成, 准备验证");

				UpdateProgressBar("正在验证加密证书，请稍候.... 95%", 95);
				//检查证书内容前后是否一致
				strMsg = string.Format( "准备验证证书内容是否一致！" , new System.Object[] {} );
				ShowLog( strMsg ); 

				// Only the two-layer modes compare CertContent.txt with the encryption
				// certificate; if the file is absent the check is skipped, and any exception gives
				// TC8015.
				if (intCryptType == (int)AlvorioCAType.EpCreateTBFileCryptType.UseBiaoCertAndTbCertEncrypt
					|| intCryptType == (int)AlvorioCAType.EpCreateTBFileCryptType.UseTbCertAndBiaoCertEncrypt)
				{
					try
					{
						ShowLog("文件路径："+strDocCertPath);
						if (System.IO.File.Exists(strDocCertPath))
						{
							ShowLog("需要验证，准备开始验证");
							string strDocEnCertContent = System.IO.File.ReadAllText(strDocCertPath);
							if (strEnCertificate != strDocEnCertContent)
							{
								ShowLog("证书内容不一致，生成投标文件失败！");
								ShowLog("CertContent："+strDocEnCertContent);
								ShowLog("EnCertContent：" + strEnCertificate);
								return "TC8014";	//证书内容不一致
							}
						}
						else
						{
							ShowLog("文件不存在，不需要验证！");
						}
					}
					catch ( System.Exception ex )
					{
						ShowLog("异常：");
						ShowLog("在验证证书内容一致性的过程中出现异常，生成投标文件失败！" + ex.Message + "\r\n" + ex.StackTrace);
						return "TC8015";	//验证证书内容时出现异常
					}
				}
				// 解密投标文件
				UpdateProgressBar("加密文件生成完毕,准备进行自解密.... 100%", 100);
				ShowLog("准备解密投标文件");
				string strDecFile = strTBFilePath + ".DEC";

				// As a self-check, the finished file is decrypted with the raw session key into a
				// .DEC file, and the signature is verified against that output. Only a "1" from
				// FileVerify returns success, and the .DEC file is deleted on both paths.
				if (this.DecryptFile(strTBFilePath, strDecFile, strRKey, null))
				{
					ShowLog("准备对解密后的投标文件验签");
					if (FileVerify(strDecFile, strSignCert, strSignData, nDigest, null, 0, 1) == "1")
					{
						System.IO.File.Delete(strDecFile);

						strMsg = string.Format("验证成功,生成投标文件成功", new System.Object[] {});
						ShowLog( strMsg );

						return "1";
					}
				}

				System.IO.File.Delete(strDecFile);

				ShowLog( "生成投标文件失败" );
			}
			catch ( System.Exception ex )
			{
				ShowLog("*****生成投标文件失败, 出现异常*****\r\n"+ex.StackTrace + "\r\n" + ex.Message);
			}

			// Any path that reaches here without an earlier return, such as a failed self-check or
			// a caught exception, reports "0".
			return "0";
		}
	}
}
