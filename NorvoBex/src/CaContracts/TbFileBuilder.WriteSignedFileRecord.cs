/*
 * Builds record files that embed a source file as Base64 inside a UTF-8 text structure written
 * section by section, and also holds certificate helpers and fixed answers for the CABase
 * overrides. The three record writers follow one pattern. Each opens the record at TempPath and a
 * side file beside it, streams the source file's Base64 into both, and closes the side file. It
 * then writes the metadata sections, hashes the side file, deletes it and stores that hash in the
 * record. Each writer returns 1 on success and 0 on empty paths or any caught exception, and
 * ReleaseRecordFiles in its finally block closes the streams and removes the side file if it was
 * opened. WriteCertToTempFile saves a certificate under the startup directory in a file named by
 * its serial number, calling RecreateDirectory to make sure the folder exists.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using static NorvoBex.AlvorioCAType;
using NorvoBex.TBFile;
using NorvoBex.Bizlogic;
using NorvoBex;
namespace CaContracts {
internal abstract partial class TbFileBuilder : CABase {
#region Methods

/// <summary>
/// Writes the record to TempPath in this order: a header, the register and receive codes, the
/// Base64 body, the stripped certificate, the encrypted codes, an optional seal, the timestamp and
/// download details, the side-file hash, and a hash that binds createTime to
/// DownLoadReceiveCertURL. Returns 1 only after the record is flushed and closed. A failure
/// part-way leaves whatever was already written at TempPath, because cleanup deletes only the side
/// file.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
public int WriteSignedFileRecord(string FilePath, string TempPath, string RegisterCode, string ReceiveCode, string certpem, string EncRegisterCode, string EncReceiveCode, string sealImg, int TimeStampLocation, string TsaId, string Txid, string ApplySite, string DownLoadURL, string DownLoadURLCert, string DownLoadReceiveCertURL, string RecordTime)
{
	// These start as null so the finally block can tell which streams, and whether the side file,
	// were actually opened before a failure.
	FileStream recordStream = null;
	FileStream sideStream = null;
	FileStream sourceStream = null;
	string sidePath = null;
	try
	{
		ShowLog(StringResources.StringTable.GetString2(83288));
		// This is checked before any file is opened, so returning here leaves nothing for the
		// finally block to release.
		if (string.IsNullOrEmpty(FilePath) || string.IsNullOrEmpty(TempPath))
		{
			return 0;
		}
		ShowLog(StringResources.StringTable.GetString2(91900) + TempPath);
		// The side file is named TempPath plus a table suffix. It receives exactly the same Base64
		// bytes as the record body, so its hash covers the embedded file content and none of the
		// surrounding sections.
		sidePath = TempPath + StringResources.StringTable.GetString2(84834);
		// FileMode.Create truncates any existing record or side file at these paths rather than
		// appending to it.
		recordStream = File.Open(TempPath, FileMode.Create, FileAccess.Write);
		sideStream = File.Open(sidePath, FileMode.Create, FileAccess.Write);
		ShowLog(StringResources.StringTable.GetString2(84846));
		WriteUtf8Text(recordStream, StringResources.StringTable.GetString2(84862));
		WriteUtf8Text(recordStream, StringResources.StringTable.GetString2(91932));
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(92064), RegisterCode);
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(85168), ReceiveCode);
		string text2 = string.Format(StringResources.StringTable.GetString2(92080));
		ShowLog(text2);
		WriteUtf8Text(recordStream, StringResources.StringTable.GetString2(92146));
		// Reads are capped at 768 bytes, a multiple of 3, so in standard Base64 each full chunk
		// encodes to whole groups without padding: 768 bytes give 1024 characters, which fit the
		// 1200-byte output buffer. Only the final shorter chunk can be padded. For example, a
		// 1000-byte file reads 768 then 232 bytes, and the second chunk encodes to 312 characters.
		byte[] readBuffer = new byte[777];
		byte[] base64Buffer = new byte[1200];
		int readCount = 0;
		int totalRead = 0;
		// The length is taken before the file is opened with FileShare.ReadWrite, and the loop
		// stops once that many bytes have been read, so data another writer appends during the
		// copy is not included.
		long length = new FileInfo(FilePath).Length;
		sourceStream = File.Open(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
		while (true)
		{
			readCount = sourceStream.Read(readBuffer, 0, 768);
			if (readCount == 0)
			{
				break;
			}
			totalRead += readCount;
			// The return value replaces readCount as the number of encoded bytes, and exactly that
			// many bytes go to both streams, keeping the record body and side file identical.
			readCount = ComFunction.Base64Enc(readBuffer, base64Buffer, readCount);
			recordStream.Write(base64Buffer, 0, readCount);
			sideStream.Write(base64Buffer, 0, readCount);
			if (totalRead >= length)
			{
				break;
			}
		}
		// The source is released as soon as copying ends, so it is not held open while the
		// remaining sections are written.
		sourceStream.Close();
		sideStream.Close();
		WriteUtf8Text(recordStream, StringResources.StringTable.GetString2(92180));
		text2 = string.Format(StringResources.StringTable.GetString2(91234));
		ShowLog(text2);
		// Four table strings are removed from the certificate text before it is stored. One of
		// them is the 27-character prefix that WriteCertToTempFile checks for.
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(91288), certpem.Replace(StringResources.StringTable.GetString2(82702), "").Replace(StringResources.StringTable.GetString2(82760), "").Replace(StringResources.StringTable.GetString2(80340), "")
			.Replace(StringResources.StringTable.GetString2(80346), ""));
		text2 = string.Format(StringResources.StringTable.GetString2(91316));
		ShowLog(text2);
		// EncRegisterCode gets the same four removals as the certificate, while EncReceiveCode
		// below is written unchanged.
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(85724), EncRegisterCode.Replace(StringResources.StringTable.GetString2(82702), "").Replace(StringResources.StringTable.GetString2(82760), "").Replace(StringResources.StringTable.GetString2(80340), "")
			.Replace(StringResources.StringTable.GetString2(80346), ""));
		text2 = string.Format(StringResources.StringTable.GetString2(91384));
		ShowLog(text2);
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(92220), EncReceiveCode);
		// The seal section is left out entirely when sealImg is null; an empty string still
		// produces the section.
		if (sealImg != null)
		{
			WriteXmlSection(recordStream, StringResources.StringTable.GetString2(92262), sealImg);
		}
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(91542), TimeStampLocation.ToString());
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(85914), TsaId);
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(85938), Txid);
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(85966), ApplySite);
		// createTime is captured once and reused at the end, so the stored time and the value
		// hashed with DownLoadReceiveCertURL always match.
		string createTime = DateTime.Now.ToString(StringResources.StringTable.GetString2(85986));
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(86028), createTime);
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(86108), DownLoadURL);
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(86244), DownLoadURLCert);
		// The side file has to be closed before it is hashed and then deleted. On an exception
		// the streams are closed and the side file is removed when the method exits.
		string sideFileHash = ComFunction.HashFile(sidePath, EpCreateTBFileHashMode.SHA1);
		File.Delete(sidePath);
		// This and the following sections are written after the side-file hash is taken, so none
		// of them affect that hash. The encrypted value is EncReceiveCode encrypted with a table
		// string as the key.
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(86338), EncryptStr(StringResources.StringTable.GetString2(86306), EncReceiveCode));
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(86230), sideFileHash);
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(86376), DownLoadReceiveCertURL);
		// createTime and DownLoadReceiveCertURL are concatenated with no separator, and their hash
		// becomes the last section before the closing text.
		text2 = createTime + DownLoadReceiveCertURL;
		text2 = ComFunction.HashString(text2);
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(86402), text2);
		WriteUtf8Text(recordStream, StringResources.StringTable.GetString2(92312));
		recordStream.Flush();
		// Closing here on the success path means ReleaseRecordFiles later closes an already closed
		// stream, inside its own try.
		recordStream.Close();
		ShowLog(StringResources.StringTable.GetString2(92338));
		return 1;
	}
	catch (Exception ex)
	{
		// The exception is logged and swallowed; control then runs the finally block and falls
		// through to return 0.
		ShowLog(StringResources.StringTable.GetString2(92382) + ex.StackTrace + ex.ToString());
	}
	finally
	{
		// The side path is passed only when sideStream was opened, so a failure before that point
		// never deletes an existing file of that name. After a successful run the side file is
		// already gone, and File.Delete does not throw for a missing file.
		ReleaseRecordFiles(sideStream != null ? sidePath : null, sourceStream, sideStream, recordStream);
	}
	return 0;
}

/// <summary>
/// Follows the same flow as WriteSignedFileRecord but with partly different table strings.
/// csbcXmlData takes the place of the encrypted codes and is also the input to the encrypted
/// section, and beginCret and endCret fill the sections where the other writer stores download
/// URLs. There is no trailing time hash, and log lines append the current time.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
public int WriteTimestampedFileRecord(string FilePath, string TempPath, string RegisterCode, string ReceiveCode, string pemSelfSignCert, string csbcXmlData, string sealImg, string cszy, string bcsd, string appSystemName, string beginCret, string endCret)
{
	FileStream recordStream = null;
	FileStream sideStream = null;
	FileStream sourceStream = null;
	string sidePath = null;
	try
	{
		ShowLog(StringResources.StringTable.GetString2(83288) + DateTime.Now.ToString());
		if (string.IsNullOrEmpty(FilePath) || string.IsNullOrEmpty(TempPath))
		{
			return 0;
		}
		ShowLog(StringResources.StringTable.GetString2(92442) + TempPath + DateTime.Now.ToString());
		sidePath = TempPath + StringResources.StringTable.GetString2(84834);
		recordStream = File.Open(TempPath, FileMode.Create, FileAccess.Write);
		sideStream = File.Open(sidePath, FileMode.Create, FileAccess.Write);
		ShowLog(StringResources.StringTable.GetString2(84846));
		WriteUtf8Text(recordStream, StringResources.StringTable.GetString2(84862));
		WriteUtf8Text(recordStream, StringResources.StringTable.GetString2(92476));
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(92608), RegisterCode);
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(85168), ReceiveCode);
		string text2 = string.Format(StringResources.StringTable.GetString2(92624) + DateTime.Now.ToString());
		ShowLog(text2);
		WriteUtf8Text(recordStream, StringResources.StringTable.GetString2(92690));
		byte[] readBuffer = new byte[777];
		byte[] base64Buffer = new byte[1200];
		int readCount = 0;
		int totalRead = 0;
		long length = new FileInfo(FilePath).Length;
		sourceStream = File.Open(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
		while (true)
		{
			readCount = sourceStream.Read(readBuffer, 0, 768);
			if (readCount == 0)
			{
				break;
			}
			totalRead += readCount;
			readCount = ComFunction.Base64Enc(readBuffer, base64Buffer, readCount);
			recordStream.Write(base64Buffer, 0, readCount);
			sideStream.Write(base64Buffer, 0, readCount);
			if (totalRead >= length)
			{
				break;
			}
		}
		sourceStream.Close();
		sideStream.Close();
		WriteUtf8Text(recordStream, StringResources.StringTable.GetString2(92724));
		text2 = string.Format(StringResources.StringTable.GetString2(91234) + DateTime.Now.ToString());
		ShowLog(text2);
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(91288), pemSelfSignCert.Replace(StringResources.StringTable.GetString2(82702), "").Replace(StringResources.StringTable.GetString2(82760), "").Replace(StringResources.StringTable.GetString2(80340), "")
			.Replace(StringResources.StringTable.GetString2(80346), ""));
		text2 = string.Format(StringResources.StringTable.GetString2(92764) + DateTime.Now.ToString());
		ShowLog(text2);
		// csbcXmlData is stored here as given and again in encrypted form once the side-file hash
		// is taken.
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(92830), csbcXmlData);
		if (sealImg != null)
		{
			text2 = string.Format(StringResources.StringTable.GetString2(92872) + DateTime.Now.ToString());
			ShowLog(text2);
			WriteXmlSection(recordStream, StringResources.StringTable.GetString2(92946), sealImg);
		}
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(85914), cszy);
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(85938), bcsd);
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(85966), appSystemName);
		string createTime = DateTime.Now.ToString(StringResources.StringTable.GetString2(85986));
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(86028), createTime);
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(86108), beginCret);
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(86244), endCret);
		// As in the signed writer, the side file was closed right after copying, so this hash
		// covers only the Base64 body.
		string sideFileHash = ComFunction.HashFile(sidePath, EpCreateTBFileHashMode.SHA1);
		File.Delete(sidePath);
		// The encryption key is the same table string the signed writer uses; only the encrypted
		// input differs.
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(86338), EncryptStr(StringResources.StringTable.GetString2(86306), csbcXmlData));
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(86230), sideFileHash);
		WriteUtf8Text(recordStream, StringResources.StringTable.GetString2(92996));
		recordStream.Flush();
		recordStream.Close();
		ShowLog(StringResources.StringTable.GetString2(93022));
		return 1;
	}
	catch (Exception ex)
	{
		ShowLog(StringResources.StringTable.GetString2(93068) + ex.StackTrace + ex.ToString());
	}
	finally
	{
		ReleaseRecordFiles(sideStream != null ? sidePath : null, sourceStream, sideStream, recordStream);
	}
	return 0;
}

/// <summary>
/// A variant of WriteTimestampedFileRecord that writes the certificate as raw text wrapped around
/// pdfText instead of through WriteXmlSection. It also appends bizTitle and a hash of createTime
/// followed by bizTitle.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
public int WriteTimestampedFileRecordWithSeal(string FilePath, string TempPath, string RegisterCode, string ReceiveCode, string pemSelfSignCert, string csbcXmlData, string sealImg, string cszy, string bcsd, string appSystemName, string beginCret, string endCret, string pdfText, string bizTitle)
{
	FileStream recordStream = null;
	FileStream sideStream = null;
	FileStream sourceStream = null;
	string sidePath = null;
	try
	{
		ShowLog(StringResources.StringTable.GetString2(83288) + DateTime.Now.ToString());
		if (string.IsNullOrEmpty(FilePath) || string.IsNullOrEmpty(TempPath))
		{
			return 0;
		}
		ShowLog(StringResources.StringTable.GetString2(92442) + TempPath + DateTime.Now.ToString());
		sidePath = TempPath + StringResources.StringTable.GetString2(84834);
		recordStream = File.Open(TempPath, FileMode.Create, FileAccess.Write);
		sideStream = File.Open(sidePath, FileMode.Create, FileAccess.Write);
		ShowLog(StringResources.StringTable.GetString2(84846));
		WriteUtf8Text(recordStream, StringResources.StringTable.GetString2(84862));
		WriteUtf8Text(recordStream, StringResources.StringTable.GetString2(92476));
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(92608), RegisterCode);
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(85168), ReceiveCode);
		string text2 = string.Format(StringResources.StringTable.GetString2(92624) + DateTime.Now.ToString());
		ShowLog(text2);
		WriteUtf8Text(recordStream, StringResources.StringTable.GetString2(92690));
		byte[] readBuffer = new byte[777];
		byte[] base64Buffer = new byte[1200];
		int readCount = 0;
		int totalRead = 0;
		long length = new FileInfo(FilePath).Length;
		sourceStream = File.Open(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
		while (true)
		{
			readCount = sourceStream.Read(readBuffer, 0, 768);
			if (readCount == 0)
			{
				break;
			}
			totalRead += readCount;
			readCount = ComFunction.Base64Enc(readBuffer, base64Buffer, readCount);
			recordStream.Write(base64Buffer, 0, readCount);
			sideStream.Write(base64Buffer, 0, readCount);
			if (totalRead >= length)
			{
				break;
			}
		}
		sourceStream.Close();
		sideStream.Close();
		WriteUtf8Text(recordStream, StringResources.StringTable.GetString2(92724));
		text2 = string.Format(StringResources.StringTable.GetString2(91234) + DateTime.Now.ToString());
		ShowLog(text2);
		// pdfText is placed between two table strings, the stripped certificate follows, and
		// another table string closes the block. All of it goes out directly through WriteUtf8Text
		// rather than as a WriteXmlSection section.
		WriteUtf8Text(recordStream, StringResources.StringTable.GetString2(91682) + pdfText + StringResources.StringTable.GetString2(91730));
		WriteUtf8Text(recordStream, pemSelfSignCert.Replace(StringResources.StringTable.GetString2(82702), "").Replace(StringResources.StringTable.GetString2(82760), "").Replace(StringResources.StringTable.GetString2(80340), "")
			.Replace(StringResources.StringTable.GetString2(80346), ""));
		WriteUtf8Text(recordStream, StringResources.StringTable.GetString2(91738));
		text2 = string.Format(StringResources.StringTable.GetString2(92764) + DateTime.Now.ToString());
		ShowLog(text2);
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(92830), csbcXmlData);
		if (sealImg != null)
		{
			text2 = string.Format(StringResources.StringTable.GetString2(92872) + DateTime.Now.ToString());
			ShowLog(text2);
			WriteXmlSection(recordStream, StringResources.StringTable.GetString2(92946), sealImg);
		}
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(85914), cszy);
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(85938), bcsd);
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(85966), appSystemName);
		string createTime = DateTime.Now.ToString(StringResources.StringTable.GetString2(85986));
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(86028), createTime);
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(86108), beginCret);
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(86244), endCret);
		string sideFileHash = ComFunction.HashFile(sidePath, EpCreateTBFileHashMode.SHA1);
		File.Delete(sidePath);
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(86338), EncryptStr(StringResources.StringTable.GetString2(86306), csbcXmlData));
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(86230), sideFileHash);
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(91776), bizTitle);
		// Reuses the createTime already written above, so the hash matches the stored time, and
		// bizTitle is appended with no separator.
		text2 = createTime + bizTitle;
		text2 = ComFunction.HashString(text2);
		WriteXmlSection(recordStream, StringResources.StringTable.GetString2(91804), text2);
		WriteUtf8Text(recordStream, StringResources.StringTable.GetString2(92996));
		recordStream.Flush();
		recordStream.Close();
		ShowLog(StringResources.StringTable.GetString2(93022));
		return 1;
	}
	catch (Exception ex)
	{
		ShowLog(StringResources.StringTable.GetString2(93068) + ex.StackTrace + ex.ToString());
	}
	finally
	{
		ReleaseRecordFiles(sideStream != null ? sidePath : null, sourceStream, sideStream, recordStream);
	}
	return 0;
}

/// <summary>
/// Logs the arguments, then lets the factory choose a builder from argList and passes this instance
/// and the same arguments to its Create.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
public override ResultMessage CreateZBFile(Dictionary<string, string> argList)
{
	ComFunction.LogParam(this, argList);
	return EpNetFileFactory.GetZBFileFactory(argList).Create(this, argList);
}

/// <summary>
/// Ensures that path exists. With replace true, an existing directory is deleted recursively and
/// recreated empty, and any error there is swallowed: if the delete succeeds but the create fails,
/// the directory is left absent. With replace false, an existing directory and its contents are
/// left untouched.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
public static void RecreateDirectory(string path, bool replace)
{
	if (!Directory.Exists(path))
	{
		Directory.CreateDirectory(path);
	}
	else if (replace)
	{
		try
		{
			Directory.Delete(path, recursive: true);
			Directory.CreateDirectory(path);
		}
		catch
		{
		}
	}
}

/// <summary>
/// Closes each non-null stream and then deletes sidePath when one is given. Every call has its own
/// catch, so one failing close does not stop the rest and no cleanup error replaces the original
/// outcome.
/// </summary>
private static void ReleaseRecordFiles(string sidePath, params Stream[] streams)
{
	foreach (Stream stream in streams)
	{
		if (stream != null)
		{
			try
			{
				stream.Close();
			}
			catch
			{
			}
		}
	}
	if (sidePath != null)
	{
		try
		{
			File.Delete(sidePath);
		}
		catch
		{
		}
	}
}

/// <summary>
/// Returns the path of the written certificate file. It returns an empty string when pemCert is
/// empty or when an existing file at the target path cannot be deleted. An exception from the
/// X509Certificate2 constructor on unparseable input is not caught here.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
private string WriteCertToTempFile(string pemCert)
{
	if (pemCert == "")
	{
		ShowLog(StringResources.StringTable.GetString2(80412));
		return "";
	}
	string certFilePath = "";
	string certDir = Application.StartupPath + StringResources.StringTable.GetString2(80438);
	// With replace false, an existing certificate directory and the other files in it are kept.
	RecreateDirectory(certDir, replace: false);
	X509Certificate2 x509Certificate = new X509Certificate2(Encoding.UTF8.GetBytes(pemCert));
	string serialNumber = x509Certificate.SerialNumber;
	// The file name is the certificate serial number between two table strings, so writing the
	// same certificate again targets the same file, which is removed first.
	certFilePath = certDir + StringResources.StringTable.GetString2(80472) + serialNumber + StringResources.StringTable.GetString2(80478);
	try
	{
		if (File.Exists(certFilePath))
		{
			File.Delete(certFilePath);
		}
	}
	catch (Exception)
	{
		ShowLog(StringResources.StringTable.GetString2(93130));
		return "";
	}
	// pemCert must have at least 27 characters, otherwise Substring throws. When the prefix is
	// absent, the text is wrapped with it and the closing table string, each on its own line.
	if (pemCert.Substring(0, 27) != StringResources.StringTable.GetString2(82702))
	{
		pemCert = StringResources.StringTable.GetString2(82702) + Environment.NewLine + pemCert + Environment.NewLine + StringResources.StringTable.GetString2(82760);
	}
	// Append mode on a file that was just deleted creates it fresh, so the file holds only this
	// certificate.
	FileStream certStream = File.Open(certFilePath, FileMode.Append, FileAccess.Write);
	byte[] bytes = Encoding.UTF8.GetBytes(pemCert);
	certStream.Write(bytes, 0, bytes.Length);
	certStream.Close();
	return certFilePath;
}

/// <summary>
/// Reads the key usage of the last extension whose OID equals a table string, casting it to
/// X509KeyUsageExtension. It uppercases the flag names from ToString and searches them for either
/// of two table strings. Returns true when either is found; otherwise it logs the certificate text
/// and returns false.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
[Obsolete("无用代码，作废")]
public override bool CheckZBRCerType(string pemCert)
{
	X509Certificate2 certificate = new X509Certificate2(Encoding.UTF8.GetBytes(pemCert));
	string keyUsages = "";
	foreach (X509Extension extension in certificate.Extensions)
	{
		if (extension.Oid.Value == StringResources.StringTable.GetString2(80824))
		{
			X509KeyUsageExtension x509KeyUsageExtension = (X509KeyUsageExtension)extension;
			ShowLog(StringResources.StringTable.GetString2(93166) + x509KeyUsageExtension.KeyUsages.ToString());
			keyUsages = x509KeyUsageExtension.KeyUsages.ToString();
		}
	}
	if (!keyUsages.ToUpper().Contains(StringResources.StringTable.GetString2(80868)) && !keyUsages.ToUpper().Contains(StringResources.StringTable.GetString2(93190)))
	{
		ShowLog(StringResources.StringTable.GetString2(93226) + pemCert);
		return false;
	}
	return true;
}

/// <summary>
/// Leaves the classification of the raw certificate bytes entirely to ComFunction.GetCertUsageType.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
public override string GetCertType(byte[] CertBuf)
{
	return ComFunction.GetCertUsageType(CertBuf);
}

/// <summary>
/// These overrides give fixed answers for this builder: both checks are always requested, and the
/// certificate type is always CADoubleCert.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
public override bool IsNeedCheckGetCertSN()
{
	return true;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public override bool IsNeedCheckCertEncrypt()
{
	return true;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public override EpCertType CertType()
{
	return EpCertType.CADoubleCert;
}
#endregion
}
}
