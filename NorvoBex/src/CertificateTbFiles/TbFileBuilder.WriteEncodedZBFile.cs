/*
 * Builds a file from a source file and signing metadata, in three variants that share one
 * pipeline. Each variant writes fixed resource text and named sections to the output path, streams
 * the source as encoded chunks, and copies those same chunks into a side file. It then hashes the
 * side file with SHA1, deletes it, and appends certificate, party, time and hash sections.
 * ReleaseRecordFiles runs in every finally block to close the streams and remove the side file.
 * The rest of the class covers factory dispatch for CreateZBFile, directory reset, storing a
 * certificate under its serial number, and certificate-type queries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using NorvoBex;
using System.Runtime.CompilerServices;

namespace CertificateTbFiles
{
	internal abstract partial class TbFileBuilder : CABase
	{
        /// <returns> 0表示失败，1表示成功 </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int WriteEncodedZBFile(string SourceFile, string path, string FileName, string FileType, string SignCert, string EncCert, string TBName, string TBAddr,
			int DCEnable, string DCName, string DCPerson, string DCCert, string AppName, string OtherInfo, string ExtSignData, string Reserved)
		{
			// The streams and the side path are declared outside the try so the finally block can
			// release whichever of them were opened before a failure. The method returns 1 only
			// when the end of the try is reached; every other path returns 0.
			System.IO.FileStream fs = null;
			System.IO.FileStream tmpFs = null;
			System.IO.FileStream tmpData_fs = null;
			string strTmpFilePath = null;
			try
			{
                ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(592));
                // This check runs before any file is opened, so the finally block receives only
                // nulls and deletes nothing.
                if (string.IsNullOrEmpty(SourceFile) || string.IsNullOrEmpty(path))
					return 0;
				ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(9274) + path);
				string strShow;
				// The side file gets exactly the same encoded bytes as the body of the main file.
				// It exists only so those bytes can be hashed later, and it is deleted once the
				// hash is taken.
				strTmpFilePath = path + LocalizedResources.TextResources.tBpGVyvFAV(2276);
				// FileMode.Create truncates an existing file at path, so a previous output is
				// overwritten rather than appended to.
				fs = File.Open(path, System.IO.FileMode.Create, FileAccess.Write);
				tmpFs = File.Open(strTmpFilePath, System.IO.FileMode.Create, FileAccess.Write);
				ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(2288));
				WriteUtf8(fs, LocalizedResources.TextResources.tBpGVyvFAV(2304));
				WriteUtf8(fs,LocalizedResources.TextResources.tBpGVyvFAV(9306));
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(9438), FileName);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(2610), FileType);
				strShow = string.Format(LocalizedResources.TextResources.tBpGVyvFAV(9454));
				ShowLog(strShow);
				WriteUtf8(fs, LocalizedResources.TextResources.tBpGVyvFAV(9520));
				// Reads are capped at 768 bytes, so the 777-byte buffer is never filled. Because
				// 768 is a multiple of 3, standard Base64 of a full chunk is 1024 characters with
				// no padding. That fits the 1200-byte output buffer, and consecutive chunks join
				// into one continuous encoding.
				int length = 777;
				byte[] tmpData = new byte[length];
				byte[] outData = new byte[1200];
				int readLength = 0;
				int hasReadLength = 0;
				// The length is taken before the source is opened, and the loop stops once that
				// many bytes have been read.
				FileInfo info = new System.IO.FileInfo(SourceFile);
				long fileLength = info.Length;

				tmpData_fs = File.Open(SourceFile, FileMode.Open, FileAccess.Read, FileShare.Read);
				// Example: a 2000-byte source is read as 768, 768 and 464 bytes; hasReadLength
				// reaches 2000 and the loop ends. For an empty source the first Read returns 0 and
				// the break leaves the section empty.
				do
				{
					readLength = tmpData_fs.Read(tmpData, 0, 768);
					if (readLength == 0)
						break;
					hasReadLength += readLength;
					// Base64Enc returns the number of encoded bytes, and both streams are written
					// with that count, so the main file and the side file stay byte-identical.
					readLength = ComFunction.Base64Enc(tmpData, outData, readLength);
					fs.Write(outData, 0, readLength);
					tmpFs.Write(outData, 0, readLength);
				} while (hasReadLength < fileLength) ;
				tmpData_fs.Close();
				// The side stream is closed here, before HashFile reads the side path, so all of
				// its bytes are on disk when it is hashed.
				tmpFs.Close();
				WriteUtf8(fs, LocalizedResources.TextResources.tBpGVyvFAV(9554));
				strShow = string.Format(LocalizedResources.TextResources.tBpGVyvFAV(8608));
				ShowLog(strShow);

				// Four resource strings are removed from SignCert before it is written. A null
				// SignCert (or EncCert below) throws inside the try, which is logged, and the
				// method returns 0.
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(8662), SignCert.Replace(LocalizedResources.TextResources.tBpGVyvFAV(752), "").Replace(
					LocalizedResources.TextResources.tBpGVyvFAV(810), "").Replace(LocalizedResources.TextResources.tBpGVyvFAV(864), "").Replace(LocalizedResources.TextResources.tBpGVyvFAV(870), ""));
				strShow = string.Format(LocalizedResources.TextResources.tBpGVyvFAV(8690));
				ShowLog(strShow);

				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3166), EncCert.Replace(LocalizedResources.TextResources.tBpGVyvFAV(752), "").Replace(
					LocalizedResources.TextResources.tBpGVyvFAV(810), "").Replace(LocalizedResources.TextResources.tBpGVyvFAV(864), "").Replace(LocalizedResources.TextResources.tBpGVyvFAV(870), ""));
				strShow = string.Format(LocalizedResources.TextResources.tBpGVyvFAV(8758));
				ShowLog(strShow);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(9594), TBName);
				// Only null skips this section; an empty TBAddr is still written.
				if (TBAddr != null)
					WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(9636), TBAddr);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(8916), DCEnable.ToString());
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3356), DCName);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3380), DCPerson);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3408), DCCert);
				// The timestamp is formatted once and reused: it is written as a section and also
				// forms part of the input to the trailing string hash.
				string strTime = DateTime.Now.ToString(LocalizedResources.TextResources.tBpGVyvFAV(3428));
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3470), strTime);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3550), AppName);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3686), OtherInfo);
				//写签名数据和hash值
				string strHash = ComFunction.HashFile(strTmpFilePath, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
				// The hash must be taken before this delete. The side file is gone afterwards, so
				// the finally block's delete of the same path finds nothing and File.Delete does
				// not throw on a missing file.
				File.Delete(strTmpFilePath);

				// EncryptStr is applied to TBName with a fixed resource first argument, and its
				// result is stored in its own section.
				string enStr = EncryptStr(LocalizedResources.TextResources.tBpGVyvFAV(3754), TBName);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3786), enStr);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3672), strHash);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3824), ExtSignData);
				// The final section is HashString of strTime followed by ExtSignData. Recomputing
				// it requires both exact strings as written above, in that order.
				strShow = strTime + ExtSignData;
				strShow = ComFunction.HashString(strShow);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3850), strShow);

				WriteUtf8(fs, LocalizedResources.TextResources.tBpGVyvFAV(9686));
				// The output is flushed and closed before returning 1. The finally block closes
				// these streams again, which FileStream tolerates.
				fs.Flush();
				fs.Close();
                ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(9712));
				return 1;
			}
			catch(System.Exception e)
			{
                // After logging, control falls through to return 0. The partly written file at
                // path is closed by the finally block but not deleted.
                ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(9756) + e.StackTrace + e.ToString());
			}
			finally
			{
				// The side path is passed only if its stream was opened. If File.Open on the side
				// path failed, an existing file with that name is left in place.
				ReleaseRecordFiles(tmpFs != null ? strTmpFilePath : null, tmpData_fs, tmpFs, fs);
			}
			return 0;
		}


        /// <returns> 0表示失败，1表示成功 </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int WriteTimestampedZBFile(string SourceFile, string path, string FileName, string FileType, string SignCert, string TBName, string TBAddr,
			string DCName, string DCPerson, string DCCert, string AppName, string ExtSignData)
		{
			// Follows the same stream, side-file and hash pipeline as WriteEncodedZBFile, but uses
			// different resource strings around the sections. It writes only the signing
			// certificate, with no EncCert or DCEnable. It has no OtherInfo parameter and no
			// trailing time hash.
			System.IO.FileStream fs = null;
			System.IO.FileStream tmpFs = null;
			System.IO.FileStream tmpData_fs = null;
			string strTmpFilePath = null;
			try
			{
				ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(592) + DateTime.Now);
				if (string.IsNullOrEmpty(SourceFile) || string.IsNullOrEmpty(path))
					return 0;
				ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(9816) + path + DateTime.Now);
				string strShow;
				strTmpFilePath = path + LocalizedResources.TextResources.tBpGVyvFAV(2276);
				fs = File.Open(path, System.IO.FileMode.Create, FileAccess.Write);
				tmpFs = File.Open(strTmpFilePath, System.IO.FileMode.Create, FileAccess.Write);
				ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(2288));
				WriteUtf8(fs, LocalizedResources.TextResources.tBpGVyvFAV(2304));
				WriteUtf8(fs,LocalizedResources.TextResources.tBpGVyvFAV(9850));
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(9982), FileName);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(2610), FileType);
				strShow = string.Format(LocalizedResources.TextResources.tBpGVyvFAV(9998) + DateTime.Now);
				ShowLog(strShow);
				WriteUtf8(fs, LocalizedResources.TextResources.tBpGVyvFAV(10064));
				int length = 777;
				byte[] tmpData = new byte[length];
				byte[] outData = new byte[1200];
				int readLength = 0;
				int hasReadLength = 0;
				FileInfo info = new System.IO.FileInfo(SourceFile);
				long fileLength = info.Length;

				tmpData_fs = File.Open(SourceFile, FileMode.Open, FileAccess.Read, FileShare.Read);
				do
				{
					readLength = tmpData_fs.Read(tmpData, 0, 768);
					if (readLength == 0)
						break;
					hasReadLength += readLength;
					readLength = ComFunction.Base64Enc(tmpData, outData, readLength);
					fs.Write(outData, 0, readLength);
					tmpFs.Write(outData, 0, readLength);
				} while (hasReadLength < fileLength) ;
				tmpData_fs.Close();
				tmpFs.Close();
				WriteUtf8(fs, LocalizedResources.TextResources.tBpGVyvFAV(10098));
				strShow = string.Format(LocalizedResources.TextResources.tBpGVyvFAV(8608) + DateTime.Now);
				ShowLog(strShow);

				// The same four resource strings are stripped from SignCert as in the other
				// variants; a null SignCert leads to a logged exception and 0.
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(8662), SignCert.Replace(LocalizedResources.TextResources.tBpGVyvFAV(752), "").Replace(
					LocalizedResources.TextResources.tBpGVyvFAV(810), "").Replace(LocalizedResources.TextResources.tBpGVyvFAV(864), "").Replace(LocalizedResources.TextResources.tBpGVyvFAV(870), ""));
				strShow = string.Format(LocalizedResources.TextResources.tBpGVyvFAV(10138) + DateTime.Now);
				ShowLog(strShow);

				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(10204), TBName);
				if (TBAddr != null)
				{
					strShow = string.Format(LocalizedResources.TextResources.tBpGVyvFAV(10246) + DateTime.Now);
					ShowLog(strShow);
					WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(10320), TBAddr);
				}
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3356), DCName);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3380), DCPerson);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3408), DCCert);

				string strTime = DateTime.Now.ToString(LocalizedResources.TextResources.tBpGVyvFAV(3428));
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3470), strTime);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3550), AppName);
				// ExtSignData is written under the same resource key that WriteEncodedZBFile uses
				// for OtherInfo.
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3686), ExtSignData);
				//写签名数据和hash值
				string strHash = ComFunction.HashFile(strTmpFilePath, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
				// The side file is removed right after hashing, as in the other variants.
				File.Delete(strTmpFilePath);

				string enStr = EncryptStr(LocalizedResources.TextResources.tBpGVyvFAV(3754), TBName);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3786), enStr);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3672), strHash);

				WriteUtf8(fs, LocalizedResources.TextResources.tBpGVyvFAV(10370));
				fs.Flush();
				fs.Close();
				ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(10396));
				return 1;
			}
			catch(System.Exception e)
			{
                ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(10442) + e.StackTrace + e.ToString());
			}
			finally
			{
				ReleaseRecordFiles(tmpFs != null ? strTmpFilePath : null, tmpData_fs, tmpFs, fs);
			}
			return 0;
		}
		
	
        /// <returns> 0表示失败，1表示成功 </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int WriteHashedZBFile(string SourceFile, string path, string FileName, string FileType, string SignCert, string TBName, string TBAddr,
			string DCName, string DCPerson, string DCCert, string AppName, string OtherInfo, string Encrypt, string FZCertSN)
		{
			// Uses the same opening and closing resources as WriteTimestampedZBFile. It differs in
			// how the signing certificate is written, and it adds an FZCertSN section and a hash
			// derived from it.
			System.IO.FileStream fs = null;
			System.IO.FileStream tmpFs = null;
			System.IO.FileStream tmpData_fs = null;
			string strTmpFilePath = null;
			try
			{
				ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(592) + DateTime.Now);
				if (string.IsNullOrEmpty(SourceFile) || string.IsNullOrEmpty(path))
					return 0;
				ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(9816) + path + DateTime.Now);
				string strShow;
				strTmpFilePath = path + LocalizedResources.TextResources.tBpGVyvFAV(2276);
				fs = File.Open(path, System.IO.FileMode.Create, FileAccess.Write);
				tmpFs = File.Open(strTmpFilePath, System.IO.FileMode.Create, FileAccess.Write);
				ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(2288));
				WriteUtf8(fs, LocalizedResources.TextResources.tBpGVyvFAV(2304));
				WriteUtf8(fs,LocalizedResources.TextResources.tBpGVyvFAV(9850));
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(9982), FileName);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(2610), FileType);
				strShow = string.Format(LocalizedResources.TextResources.tBpGVyvFAV(9998) + DateTime.Now);
				ShowLog(strShow);
				WriteUtf8(fs, LocalizedResources.TextResources.tBpGVyvFAV(10064));
				int length = 777;
				byte[] tmpData = new byte[length];
				byte[] outData = new byte[1200];
				int readLength = 0;
				int hasReadLength = 0;
				FileInfo info = new System.IO.FileInfo(SourceFile);
				long fileLength = info.Length;

				tmpData_fs = File.Open(SourceFile, FileMode.Open, FileAccess.Read, FileShare.Read);
				do
				{
					readLength = tmpData_fs.Read(tmpData, 0, 768);
					if (readLength == 0)
						break;
					hasReadLength += readLength;
					readLength = ComFunction.Base64Enc(tmpData, outData, readLength);
					fs.Write(outData, 0, readLength);
					tmpFs.Write(outData, 0, readLength);
				} while (hasReadLength < fileLength) ;
				tmpData_fs.Close();
				tmpFs.Close();
				WriteUtf8(fs, LocalizedResources.TextResources.tBpGVyvFAV(10098));
				strShow = string.Format(LocalizedResources.TextResources.tBpGVyvFAV(8608) + DateTime.Now);
				ShowLog(strShow);

				// The certificate is written directly with WriteUtf8 rather than WriteXmlSection.
				// Encrypt is concatenated verbatim between two fixed resource strings, then the
				// stripped SignCert follows, and a third resource string closes it. A null
				// SignCert throws here and the method returns 0.
				WriteUtf8(fs, LocalizedResources.TextResources.tBpGVyvFAV(9056) + Encrypt + LocalizedResources.TextResources.tBpGVyvFAV(9104));
				WriteUtf8(fs, SignCert.Replace(LocalizedResources.TextResources.tBpGVyvFAV(752), "").Replace(
					LocalizedResources.TextResources.tBpGVyvFAV(810), "").Replace(LocalizedResources.TextResources.tBpGVyvFAV(864), "").Replace(LocalizedResources.TextResources.tBpGVyvFAV(870), ""));
				WriteUtf8(fs, LocalizedResources.TextResources.tBpGVyvFAV(9112));
				strShow = string.Format(LocalizedResources.TextResources.tBpGVyvFAV(10138) + DateTime.Now);
				ShowLog(strShow);
				// From here on, the sections match WriteTimestampedZBFile, except that OtherInfo
				// takes the key that variant uses for ExtSignData.
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(10204), TBName);
				if (TBAddr != null)
				{
					strShow = string.Format(LocalizedResources.TextResources.tBpGVyvFAV(10246) + DateTime.Now);
					ShowLog(strShow);
					WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(10320), TBAddr);
				}
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3356), DCName);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3380), DCPerson);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3408), DCCert);
				string strTime = DateTime.Now.ToString(LocalizedResources.TextResources.tBpGVyvFAV(3428));
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3470), strTime);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3550), AppName);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3686), OtherInfo);
				//写签名数据和hash值
				string strHash = ComFunction.HashFile(strTmpFilePath, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
				File.Delete(strTmpFilePath);

				string enStr = EncryptStr(LocalizedResources.TextResources.tBpGVyvFAV(3754), TBName);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3786), enStr);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(3672), strHash);

				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(9150), FZCertSN);
				// HashString is applied to strTime followed by FZCertSN, so checking it later
				// needs the exact time and serial strings written in the sections above.
				string TextToHash = strTime + FZCertSN;
				TextToHash = ComFunction.HashString(TextToHash);
				WriteXmlSection(fs, LocalizedResources.TextResources.tBpGVyvFAV(9178), TextToHash);

				WriteUtf8(fs, LocalizedResources.TextResources.tBpGVyvFAV(10370));
				fs.Flush();
				fs.Close();
				ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(10396));
				return 1;
			}
			catch(System.Exception e)
			{
                ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(10442) + e.StackTrace + e.ToString());
			}
			finally
			{
				ReleaseRecordFiles(tmpFs != null ? strTmpFilePath : null, tmpData_fs, tmpFs, fs);
			}
			return 0;
		}

		/// <summary>
		/// Closes each non-null stream and then deletes sidePath if given. Close and delete
		/// failures are swallowed, so a failure on one stream does not stop the others from being
		/// closed.
		/// </summary>
		private static void ReleaseRecordFiles(string sidePath, params Stream[] streams)
		{
			foreach (Stream stream in streams)
			{
				if (stream != null)
				{
					try
					{
						// An empty catch lets the loop continue; closing a stream that is already
						// closed is allowed for FileStream.
						stream.Close();
					}
					catch
					{
					}
				}
			}
			// The delete comes after the loop so the side file's handle is already released. A
			// null sidePath means the caller's side stream was never opened.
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
        /// Logs the dictionary, asks EpNetFileFactory for an ICreateZBFile chosen from the same
        /// dictionary, and returns whatever that object's Create produces when given this builder
        /// and the dictionary.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override NorvoBex.TBFile.RtnMsg CreateZBFile(Dictionary<string, string> dic)
        {
            ComFunction.LogParam(this, dic);
            NorvoBex.TBFile.ICreateZBFile createManager = NorvoBex.Bizlogic.EpNetFileFactory.GetZBFileFactory(dic);
            NorvoBex.TBFile.RtnMsg msg = createManager.Create(this, dic);
            return msg;
        }

		/// <summary>
		/// Makes sure path exists. With clear set, an existing directory is deleted recursively and
		/// recreated. A failure there is swallowed, so the directory may end up missing or only
		/// partly emptied with no signal to the caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ResetDirectory(string path, bool clear)
		{
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);
			else
			{
				if (clear)
				{
					try
					{
						Directory.Delete(path, true);
						Directory.CreateDirectory(path);
					}
					catch
					{
					}

				}
			}
		}

		/// <summary>
		/// Stores a certificate string in a file named after its serial number, in a folder under
		/// the application startup path. It returns that file's path, or "" when CACert is empty or
		/// an existing file cannot be deleted.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		string AppendCertInfoToFile(string CACert)
        {
			if (CACert == "")
            {
                ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(10504));
                return "";
			}
			string tbPath = "";
			string NewPath = "";
			tbPath = Application.StartupPath + LocalizedResources.TextResources.tBpGVyvFAV(10530);
			// The folder is created if missing but never cleared, so files for other serial
			// numbers remain.
			ResetDirectory(tbPath, false);

			//读证书串，取序列号，删除以前存在的，创建新文件
			byte[] btCert = Encoding.UTF8.GetBytes(CACert);
			// The UTF-8 bytes of the string are parsed by X509Certificate2; a string it cannot
			// parse throws out of this method, because there is no catch here.
			X509Certificate2 x509 = new X509Certificate2(btCert);

			string sn = x509.SerialNumber;

			// The serial number is the only variable part of the name, so the same certificate
			// always maps to the same file, and that file is replaced below.
			NewPath = tbPath + LocalizedResources.TextResources.tBpGVyvFAV(10564) + sn + LocalizedResources.TextResources.tBpGVyvFAV(10570);
			try
			{
				if (File.Exists(NewPath))
					File.Delete(NewPath);
			}
			catch (System.Exception)
			{
				ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(10582));
				return "";
			}

			System.IO.FileStream fs;
			// If the first 27 characters differ from resource 752, the text is wrapped in resource
			// 752 and resource 810, separated by newlines, before it is saved.
			if(CACert.Substring(0, 27) != LocalizedResources.TextResources.tBpGVyvFAV(752))
				CACert = LocalizedResources.TextResources.tBpGVyvFAV(752) + Environment.NewLine + CACert + Environment.NewLine + LocalizedResources.TextResources.tBpGVyvFAV(810);
			// Any old file was deleted above, so opening in Append mode produces a file that holds
			// only this certificate.
			fs = File.Open(NewPath, System.IO.FileMode.Append, FileAccess.Write);

			byte[] data = Encoding.UTF8.GetBytes(CACert);
			fs.Write(data, 0, data.Length);

			fs.Close();
			return NewPath;
        }

		/// <summary>
		/// Parses the certificate and reads the key usage from the extension whose OID matches a
		/// resource string. It returns false and logs the input when the uppercased usage text
		/// contains neither of two resource strings.
		/// </summary>
		[System.Obsolete("无用代码，作废")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool CheckZBRCerType(string CertBase64)
        {
			//当前证书BASE64转成X509
			byte[] btCert = System.Text.Encoding.UTF8.GetBytes(CertBase64);
			X509Certificate2 x509 = new X509Certificate2(btCert);

			string strkeyUsage = "";
			foreach (X509Extension oi in x509.Extensions)
			{
				// If several extensions match, the last one wins, because strkeyUsage is
				// overwritten on each match.
				if(oi.Oid.Value == LocalizedResources.TextResources.tBpGVyvFAV(10618))
				{
					X509KeyUsageExtension ss = (X509KeyUsageExtension)oi;
					ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(10640) + ss.KeyUsages);
					// KeyUsages is an X509KeyUsageFlags value, so its text is the enum name list;
					// for example, "DigitalSignature, NonRepudiation".
					strkeyUsage = ss.KeyUsages + "";
				}
			}
			// When no extension matches, the empty strkeyUsage is what gets tested.
			if(!strkeyUsage.ToUpper().Contains(LocalizedResources.TextResources.tBpGVyvFAV(10664)) && !strkeyUsage.ToUpper().Contains(
                LocalizedResources.TextResources.tBpGVyvFAV(10692)))
            {
                ShowLog(LocalizedResources.TextResources.tBpGVyvFAV(10728) + CertBase64);
				return false;
            }
			return true;
		}

        /// <summary>
        /// Classification is done entirely by ComFunction.GetCertUsageType on the raw certificate
        /// bytes; this override adds nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertType(byte[] cer)
        {
            string certType = ComFunction.GetCertUsageType(cer);
            return certType;
        }

		/// <summary> 该ca是否需要获取证书SN </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsNeedCheckGetCertSN()
		{
			// A constant: this builder always reports that the certificate serial number must be
			// obtained.
			return true;
		}

		/// <summary> 该CA类型是否需要检测加密证书 </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsNeedCheckCertEncrypt()
		{
			// A constant: encryption-certificate checking is always required for this builder.
			return true;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override NorvoBex.AlvorioCAType.EpCertType CertType()
        {
            // Fixed for this builder regardless of any certificate passed to other methods.
            return NorvoBex.AlvorioCAType.EpCertType.CADoubleCert;
        }
    }
}
