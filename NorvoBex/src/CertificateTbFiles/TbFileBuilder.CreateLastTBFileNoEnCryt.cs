/*
 * Writes destFile as a marker-delimited record. It holds a header of sections, then the Base64
 * text of srcFile between two "ToBeSigned" markers, then signature, certificate and signer
 * sections, and closes with the version marker it opened with. Each encoded chunk is also copied
 * to a side file named destFile plus ".SingleNote", which is hashed with SHA1 for DataHashVal and
 * then deleted. Several sections are paired with a hash of the sign time string joined to their
 * values. Any exception is logged, the opened outputs are removed and a fixed string is returned
 * instead of throwing.
 */
using NorvoBex;
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace CertificateTbFiles
{
	internal abstract partial class TbFileBuilder : CABase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string CreateLastTBFileNoEnCryt(string srcFile, string destFile, string certB64, short encryptType, string senderName, string senderAddress, string senderZipCode, string senderTel, string senderFax, string senderOwner, string senderPhone)
		{
			// The side file receives only the encoded payload, so its hash covers exactly the
			// bytes written between the two markers.
			string SignNoteFileName = destFile + ".SingleNote";
			FileStream fsDestFile = null;
			FileStream fsSignNoteFile = null;
			try
			{
				string msg = $"Create Serial Sequence,UseCert:{"Unknow message : 385d0b1696fc4355a23bde1c98a704ed"}";
				ShowLog(msg);
				fsDestFile = File.Open(destFile, FileMode.Create, FileAccess.Write);
				fsSignNoteFile = File.Open(SignNoteFileName, FileMode.Create, FileAccess.Write);
				ShowLog("Create dest Note File");
				WriteUtf8(fsDestFile, "BjcaXmlSignature");
				WriteUtf8(fsDestFile, "bjca.org.cn:BjcaXmlSignature:8.6.0");
				WriteXmlSection(fsDestFile, "Type", senderName);
				WriteXmlSection(fsDestFile, "CertIndex", senderAddress);
				WriteXmlSection(fsDestFile, "CertSn", GetCertSN());
				msg = $"Create Dest Note Tail,UseCert:{"Unknow message : 385d0b1696fc4355a23bde1c98a704ed"}";
				ShowLog(msg);
				WriteUtf8(fsDestFile, "ToBeSigned");
				int lenToWrite = 777;
				byte[] bufRead = new byte[lenToWrite];
				byte[] bufEnc = new byte[1200];
				int lenRead = 0;
				int lenHasRead = 0;
				long totalFileLen = new FileInfo(srcFile).Length;
				using (FileStream fs = File.Open(srcFile, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					do
					{
						// Reads at most 768 bytes (777 minus 9) per pass. Since 768 is a multiple
						// of 3, a Base64 encoding of each full chunk is 1024 characters with no
						// padding, which fits bufEnc. An empty source returns 0 at once, leaving
						// nothing between the markers.
						lenRead = fs.Read(bufRead, 0, lenToWrite - 9);
						if (lenRead == 0)
						{
							break;
						}
						lenHasRead += lenRead;
						// lenRead now holds the encoded length, which both writes below use.
						lenRead = ComFunction.Base64Enc(bufRead, bufEnc, lenRead);
						fsDestFile.Write(bufEnc, 0, lenRead);
						fsSignNoteFile.Write(bufEnc, 0, lenRead);
					}
					while (lenHasRead < totalFileLen);
				}
				// Closed here so that HashFile further down reads the complete side file.
				fsSignNoteFile.Close();
				WriteUtf8(fsDestFile, "ToBeSigned");
				msg = "Get Seal Info";
				ShowLog(msg);
				string fileSignature = SignFileSha1(srcFile, encryptType);
				WriteXmlSection(fsDestFile, "FileSignature", fileSignature);
				string cert = ComFunction.GetCertContent(certB64);
				WriteXmlSection(fsDestFile, "SealCert", cert);
				string certAlgSign = GetCertEncrypt();
				WriteXmlSection(fsDestFile, "SealCertAlg", certAlgSign);
				string context = GetCertConext();
				WriteXmlSection(fsDestFile, "Context", context);
				WriteXmlSection(fsDestFile, "SignatureData", "");
				WriteXmlSection(fsDestFile, "SignerIssuerCertSN", senderZipCode);
				WriteXmlSection(fsDestFile, "SignerSubjectCertSN", senderTel);
				string certOU = GetCertUnitName();
				WriteXmlSection(fsDestFile, "SignerIssuerCertDN", certOU);
				DateTime dt = DateTime.Now;
				// Seventeen digits down to milliseconds; this string is the prefix of every hash
				// input built below.
				string strtime = dt.ToString("yyyyMMddHHmmssfff");
				WriteXmlSection(fsDestFile, "SignerSigntime", strtime);
				msg = GetCurrentMachineKey();
				WriteXmlSection(fsDestFile, "SignMachineFlag", GetCurrentMachineKey());
				// Hash input is the time string followed by the machine key.
				msg = strtime + msg;
				msg = ComFunction.HashString(msg);
				WriteXmlSection(fsDestFile, "SignMachineFlagSignAtt", msg);
				WriteXmlSection(fsDestFile, "SignDataFlagAttSignAttr", senderFax);
				msg = strtime + senderFax;
				msg = ComFunction.HashString(msg);
				WriteXmlSection(fsDestFile, "SignDataFlagAttSignAttrSignAtt", msg);
				string DataHashVal = ComFunction.HashFile(SignNoteFileName, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
				// Deleted only after hashing, since DataHashVal is read from this file.
				File.Delete(SignNoteFileName);
				WriteXmlSection(fsDestFile, "DataHashVal", DataHashVal);
				WriteXmlSection(fsDestFile, "TimeStampNo", "");
				// Fields are joined with "||", including a trailing separator, before EncryptStr
				// is applied.
				string DataFlagAttachment = DataHashVal + "||" + fileSignature + "||" + senderZipCode + "||" + senderTel + "||" + certOU + "||";
				string XZLCDataFlagAttachment = EncryptStr("", DataFlagAttachment);
				WriteXmlSection(fsDestFile, "DataFlagCert", XZLCDataFlagAttachment);
				WriteXmlSection(fsDestFile, "SignerSubjectKeySn", senderOwner);
				WriteXmlSection(fsDestFile, "SignCertParentSN", senderPhone);
				msg = strtime + senderOwner + senderPhone;
				msg = ComFunction.HashString(msg);
				WriteXmlSection(fsDestFile, "SignCertParentSNSignAtt", msg);
				WriteUtf8(fsDestFile, "bjca.org.cn:BjcaXmlSignature:8.6.0");
				fsDestFile.Flush();
				fsDestFile.Close();
				ShowLog("Create Sequence Success");
				return "Create TB File Success";
			}
			catch (Exception ex)
			{
				string msg = "Unknow message : 19c85928dbb845dbb629bf191f479c51" + ex.StackTrace + ex;
				ShowLog(msg);
				// Streams are disposed first so the files are no longer held open when deleted.
				// Only files whose stream was actually created are deleted.
				fsSignNoteFile?.Dispose();
				fsDestFile?.Dispose();
				if (fsSignNoteFile != null)
				{
					File.Delete(SignNoteFileName);
				}
				if (fsDestFile != null)
				{
					File.Delete(destFile);
				}
			}
			return "Unknow message : c07b949715d04926a3609c062e6ea376";
		}
	}
}
