/*
 * Exposes a COM-visible class that signs PDF documents in stages and offers many helpers for
 * signed PDFs, built on the DrabeRiaSharp PDF library. A signing session keeps its state in
 * instance fields. SetReader or SetReaderByte loads m_reader, and SetSignatureInfo loads
 * m_signInfo. CreateSignStamper opens a signature stamper into a temporary file and reserves the
 * Contents gap. GetFileContent or GetFileContentHash hands out the bytes or digest to sign,
 * AddSignData inserts the external signature, and SetOutputToPdf copies the result out and
 * releases everything. Completed signatures accumulate in m_mergeSignInfo for GetMergeInfo, while
 * mergePdf replays such signatures. Most other public methods open their own reader per call to
 * list, verify or remove signatures, add QR code, fingerprint, watermark, comment and bookmark
 * content, change passwords or convert Word, WPS, TIFF and picture files, and the progress
 * counters and project flag are static, so all instances share them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Drawing;
using System.Drawing.Drawing2D;
using DrabeRiaSharp.text;
using DrabeRiaSharp.text.pdf;
using DrabeRiaSharp.text.pdf.parser;
using DrabeRiaSharp.text.pdf.security;
using DrabeRiaSharp.text.pdf.converter;
using Image = DrabeRiaSharp.text.Image;
using Rectangle = DrabeRiaSharp.text.Rectangle;
using Font = System.Drawing.Font;
using Path = System.IO.Path;

namespace LanvaNia
{
	/// <summary>
	/// Summary description for PDFSignImpl.
	/// </summary>
	[ComSourceInterfacesAttribute(typeof(PDFSignEvent))]
	[GuidAttribute("E45BAECC-EED2-4c2f-89AF-ED25409424EE")]
	[ClassInterfaceAttribute(ClassInterfaceType.None)]//禁用自动COM接口
	public class PDFSignImpl : PDFSignInterface
	{
		#region TG方法
		/// <summary>
		/// Native helper used only by ConvertPicToPdfEx when picTrans is 1; it is called once per
		/// source path with flag 1, and any nonzero return value becomes that method's error code.
		/// The Unicode charset makes the path cross the boundary as UTF-16.
		/// </summary>
		[DllImport("TGImageTools.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		private static extern int TGImageTrans(string imgFile, int lTransFlag);
		#endregion //TG方法

		/// <summary>
		/// Reader for the document being signed. SetReader, SetReaderByte,
		/// MakeOutputB64AndLoad2Reader and MakeOutputFileAndLoad2Reader replace it, AddSignDataEx
		/// disposes it in its finally block, and iTextRelease closes and clears it.
		/// </summary>
		PdfReader m_reader = null;
		/// <summary>
		/// Current seal descriptor, created by SetSignatureInfo or, inside mergePdf, once per merge
		/// node. CreateSignStamper returns 1010 while it is null, and GetFileContentHash and
		/// AddSignDataEx read its algorithm, certificate and SM2 flag.
		/// </summary>
		draberia.sign.Signature m_signInfo = null;
		/// <summary>
		/// Appearance of m_stamp. After PreClose it yields the byte-range stream that is hashed or
		/// exported, and its Close call receives the final Contents value.
		/// </summary>
		PdfSignatureAppearance m_signatureAppearance = null;
		//创建临时文件，存放盖章结果，支持大文件
		System.IO.Stream m_streamOutput = null;
		//存储各文件的签名信息
		List<draberia.sign.Signature>	m_mergeSignInfo = new List<draberia.sign.Signature>();
		/// <summary>
		/// Number of bytes reserved for the signature container. Every PreClose here reserves 8000
		/// * 2 + 2 = 16002 characters for Contents, because the value is written as hex (two
		/// characters per byte) plus the two delimiters, and AddSignDataEx pads every container to
		/// exactly 8000 bytes so that it fills the gap.
		/// </summary>
		private static int SIGN_RANGE_SIZE = 8000;
		/// <summary>
		/// Static, so every instance and every call shares one progress pair. Listing methods set
		/// the total to the form field count and the current value to the index being processed,
		/// and GetSignatureProgress turns the pair into a percentage.
		/// </summary>
		private static int m_totalProgress = 0;
		private static int m_currentProgress = 0;
		/// <summary>
		/// Static counter that getCreateSignatureTmpFile increments and appends to each temporary
		/// name, so two names requested within the same tick still differ.
		/// </summary>
		private static int m_tmp = 0;

		private PdfStamper m_stamp = null;
		/// <summary>
		/// Password bytes handed to every PdfReader opened by this instance. SetReader sets it
		/// (UTF-8) only for a non-empty password, and SetPdfPassword sets it only after a
		/// successful check, so an earlier value stays in force otherwise.
		/// </summary>
		private byte[] m_pdfPassword = null;
		private int m_Deviation = 0;
		/// <summary>
		/// Static project flag, shared by all instances. It is copied into each new Signature
		/// through SetProjectFlag, and in DeleteSignature the value 6 skips the local certificate
		/// check when no certificate is supplied.
		/// </summary>
		private static int m_ProjectFlag = 0;

		//ComServer专用
		private Document        m_Doc = null;
		/// <summary>
		/// Together with m_Doc, kept alive across ConvertPicToPdfEx calls: nFlag 0 creates both,
		/// nFlag 1 appends image pages and nFlag 2 closes them through ConvertDocClose.
		/// </summary>
		private PdfWriter       m_PdfWriter = null;

		#region 自定义
		/// <summary>
		/// PKCS#7 builder created by GetFileContentHash for SM2 signing and reused by AddSignDataEx
		/// to wrap the raw external SM2 signature. Both calls pass the same hash and m_cal, so the
		/// attributes the caller signed match the ones embedded in the container.
		/// </summary>
		PdfPKCS7 m_sgn = null; //绑定外部签章信息时用到
		/// <summary>
		/// Signing time used in the SM2 authenticated attributes; GetFileContentHash resets it to
		/// the current time, and AddSignDataEx must read the same value, so no second hash call may
		/// come in between.
		/// </summary>
		DateTime m_cal = DateTime.Now;
		/// <summary>
		/// Revocation inputs for the SM2 container; nothing in this class assigns them, so both
		/// PKCS#7 calls receive null CRL and OCSP data.
		/// </summary>
		ICollection<byte[]> crlBytes = null;
		byte[] ocsp = null;
		/// <summary>
		/// Digest of the byte range stored by GetFileContentHash; AddSignDataEx embeds it in the
		/// SM2 container. GetFileContentHashEx uses a local of the same name and leaves this field
		/// unchanged.
		/// </summary>
		byte[] hash = null;
		CryptoStandard sigtype = CryptoStandard.CMS;
		/// <summary>
		/// 根据名称，记录规则信息字典
		/// </summary>
		Dictionary<String, TGSignInfo> signInfoDic = null;

		/// <summary>
		/// 记录已经校验过了的规则信息
		/// </summary>
		Dictionary<String, String> verifyedDic = new Dictionary<String, String>();
		#endregion

		#region Comment专用

		/// <summary>
		/// Per-signature data that GetSignInfo fills from the XML stored in the signature's contact
		/// entry and then writes out as a signInfo element; the same object is what signInfoDic
		/// caches, so an entry that is taken from the cache and changed afterwards is changed in
		/// the cache as well.
		/// </summary>
		private class TGSignInfo
		{
			public string IsSealToGray;
			public int xrefId = 0;
			public string name = "";
			public bool isModify = false;
			public string certcn = "";
			public string certsn = "";
			public string signDate = "";
			public string signId = "";
			public string isCloud = "0";
			public string sealType = "";
			public string sealName = "";
			public int pageNo = 0;
			/// <summary>
			/// Zero-based index parsed from a "_QF_n" name suffix, so "Seal_QF_3" gives 2;
			/// GetSignInfo wraps it into the range of the seal picture list.
			/// </summary>
			public int qfIndex = 0;   //坐封选择第几个签章
			public string[] sealPicList = null;
			/// <summary>
			/// Stays -1 when the XML has no CAType node. In that case GetSignInfo keeps the seal
			/// type unconverted and writes no CAType, ProviderName or isLastSignature elements.
			/// </summary>
			public int CAType = -1;  //签名证书类型,移动证书对应值为1003,0表示无CA身份认证（自建证书）
			public String ProviderName = "";

			public TGSignInfo()
			{
			}
		}
		#endregion

		public PDFSignImpl()
		{
		}

		/// <summary>
		/// Closes the temporary output stream and removes its file. The cast to FileStream holds
		/// because CreateBufferedStream is the only producer of m_streamOutput.
		/// </summary>
		private void StreamOutputRelease()
		{
			if (null != m_streamOutput)
			{
				// The path is read before Close, so the file can still be located and deleted once
				// the handle is gone.
				String tmpFileName = ((FileStream)m_streamOutput).Name;
				m_streamOutput.Close();
				m_streamOutput.Dispose();
				System.IO.File.Delete(tmpFileName);
				m_streamOutput = null;
			}
		}

		/// <summary>
		/// Shared teardown for a signing session, used by the finalizer, Dispose, SetReader,
		/// SetOutputToPdf and GetMergeInfo. It deletes the temporary output first, then closes the
		/// reader and the stamper and clears each field, so that calling it twice does nothing
		/// further.
		/// </summary>
		private void iTextRelease()
		{
			StreamOutputRelease();
			if (null != m_reader)
			{
				m_reader.Close();
				m_reader.Dispose();
				m_reader = null;
			}
			if (m_stamp != null)
			{
				m_stamp.Close();
				m_stamp.Dispose();
				m_stamp = null;
			}
			// Forces collection so that handles still held by unreachable library objects are
			// finalized before the next file operation touches the same paths.
			GC.Collect();
		}

		//针对2012R2中，销毁临时文件时，无法访问的问题
		~PDFSignImpl()
		{
			// Runs the same teardown when the object is collected, so the temporary output file is
			// deleted even when Dispose was never called.
			iTextRelease();
		}

		public void Dispose()
		{
			// Public release entry point; it ends any signing session in progress, and the merge
			// list survives it.
			iTextRelease();
		}

		/// <summary>
		/// 设置一个PDF文档的阅读器
		/// </summary>
		/// <param name="srcFile">原始PDF文档</param>
		/// <param name="srcPwd">原始PDF文档的密码（未加密的，则置为”“即可）</param>
		/// <returns>
		/// >0 表示失败
		/// 1001  srcFile为null
		/// 1002  阅读器初始化失败
		/// 1003  密码错误
		/// </returns>
		public int SetReader(String srcFile, String srcPwd)
		{
			// Starts a fresh signing session, because iTextRelease first discards any reader,
			// stamper and temporary output left from an earlier call. Returns 0 on success, 1001
			// for an empty path, 1003 for an encrypted file when no password is held and 1002 for
			// any exception, including a wrong password.
			try
			{
				iTextRelease();

				if (String.IsNullOrEmpty(srcFile))
					return 1001; //srcFile为null

				// An empty srcPwd keeps the previously stored password, so a value set by
				// SetPdfPassword or an earlier SetReader still applies to this file.
				if (!String.IsNullOrEmpty(srcPwd))
				{
					m_pdfPassword = System.Text.Encoding.UTF8.GetBytes(srcPwd);
				}

				m_reader = new PdfReader(srcFile, m_pdfPassword);
				// Checked after opening: an encrypted file that the library managed to open while
				// no password bytes were held is still rejected with 1003, and its reader is
				// disposed.
				if (m_reader.IsEncrypted() && (null == m_pdfPassword || 0 == m_pdfPassword.Length))
				{
					draberia.util.belneRel.logWrite("m_reader.IsEncrypted() && (null == m_pdfPassword || 0 == m_pdfPassword.Length)");
					m_reader.Dispose();
					return 1003;//密码错误
				}

			}
			catch (System.Exception e)
			{
				// Exceptions from opening, such as a missing file, a damaged file or a bad
				// password, are logged with their stack trace and reported only as 1002.
				draberia.util.belneRel.logWrite(e.Message);
				draberia.util.belneRel.logWrite(e.StackTrace);
				return 1002;//阅读器初始化失败
			}
			return 0;
		}

		/// <summary>
		/// 以流的方式获取PDF文档的阅读器
		/// </summary>
		/// <param name="srcByteB64">原始PDF文档的流</param>
		/// <returns>
		/// >0 表示失败
		/// 1001	数据流为空
		/// 1002	阅读器初始化失败
		/// </returns>
		public int SetReaderByte(String srcByteB64)
		{
			// Loads the document from Base64 text instead of a path, using the stored password.
			// Unlike SetReader it replaces only the reader and leaves any stamper or temporary
			// output in place; text that is not valid Base64 throws FormatException and yields
			// 1002.
			try
			{
				if (null == srcByteB64 || srcByteB64.Equals(""))
					return 1001;//数据流
				if (null != m_reader)
				{
					m_reader.Close();
					m_reader.Dispose();
					m_reader = null;
				}
				m_reader = new PdfReader(Convert.FromBase64String(srcByteB64), m_pdfPassword);
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
				draberia.util.belneRel.logWrite(e.StackTrace);
				return 1002; //阅读器初始化失败
			}
			return 0;
		}

		/// <summary>
		/// 设置计算签章的偏移量。（非坐骑章介质请设为0，因为坐骑章已经将用户坐章坐标先手动减了5）
		/// </summary>
		/// <param name="x">偏移量实参，入参1为x方向的偏移，正右、负左</param>
		/// <returns>0成功</returns>
		public int SetDeviation(int x)
		{
			// Forwards the horizontal offset to the current seal, so SetSignatureInfo must have
			// run first; the method always reports 0.
			m_signInfo.SetDeviation1(x);
			return 0;
		}


		/// <summary>
		/// 设置用作盖章的签名信息，用于生成签名中间结果
		/// </summary>
		/// <param name="xmlInfo">签名信息</param>
		/// <returns>
		/// >0 表示失败
		/// 1009 签章信息无效
		/// </returns>
		public int SetSignatureInfo(String xmlInfo)
		{
			// Null or empty XML is rejected with 1009 before any Signature object is created, so
			// the previous m_signInfo stays in place.
			if (null == xmlInfo || xmlInfo.Equals(""))
			{
				draberia.util.belneRel.logWrite("null == xmlInfo");
				return 1009;//签名信息无效
			}

			// A new Signature replaces the old one, and the static project flag is applied before
			// LoadByXML so that parsing sees it; any positive result from LoadByXML is reported as
			// 1009.
			m_signInfo = new draberia.sign.Signature();
            m_signInfo.SetProjectFlag(m_ProjectFlag);
			if (0 < m_signInfo.LoadByXML(xmlInfo))
			{
				return 1009;//章信息无效
			}

			return 0;
		}

		/// <summary>
		/// Creates the temporary output that the stamper writes into, so large documents are not
		/// held in memory.
		/// </summary>
		private Stream CreateBufferedStream()
		{
			// Each call gets a new name from getCreateSignatureTmpFile. FileShare.Delete lets the
			// file be deleted while a handle is still open on it.
			FileStream ms = new FileStream(getCreateSignatureTmpFile(),
				FileMode.Create, FileAccess.ReadWrite,FileShare.Delete);
			return ms;
		}

        /// <summary>
        /// Requires a reader from SetReader and seal data from SetSignatureInfo. It closes any
        /// earlier stamper, discards the earlier output, opens a signature stamper writing to a new
        /// temporary file, lets m_signInfo configure the appearance and reserves the Contents gap
        /// through PreClose. Returns 1010 without seal data, 1020 on any failure and 0 on success.
        /// </summary>
        public int CreateSignStamper()
        {
            if (null == m_signInfo)
                return 1010;

            draberia.util.belneRel.logWrite("-----------------------------------CreateSignStamper 1");
            try
            {
                if (m_stamp != null)
                {
                    m_stamp.Close();
                    m_stamp.Dispose();
                }
                // Collection runs after the old stamper is closed and before its output file is
                // deleted, so handles held by unreachable objects are released first.
                System.GC.Collect();//强制回收释放文件句柄
                StreamOutputRelease();



                m_streamOutput = CreateBufferedStream();
                // The final CreateSignature argument is true only when the reader did not have to
                // rebuild the file's cross-reference data; mergePdf and the QR code and
                // fingerprint methods always pass true at this position.
                bool tooEarlyDetect = !m_reader.IsRebuilt();
                // getCreateSignatureTmpFile is called a second time here, so the stamper receives
                // its own temporary path that differs from the output file.
                m_stamp = PdfStamper.CreateSignature(m_reader, m_streamOutput, '\0', getCreateSignatureTmpFile(), tooEarlyDetect);
                m_signatureAppearance = m_stamp.SignatureAppearance;


                // Any nonzero result from the seal's own stamper setup is turned into an
                // exception, so it reaches the catch block and is reported as 1020.
                if (0 != m_signInfo.CreateSignStamper(m_signatureAppearance, m_stamp))
                    throw new Exception("CreateSignStamper failed!");

                Dictionary<PdfName, int> exc = new System.Collections.Generic.Dictionary<PdfName, int>();
                // The reservation is expressed in characters: 8000 bytes become 16000 hex digits
                // plus the two delimiters, 16002 in all.
                exc.Add(PdfName.CONTENTS, SIGN_RANGE_SIZE * 2 + 2);

                // Acro6Layers is off only while PreClose generates the appearance and is switched
                // back on once the byte range has been fixed.
                m_signatureAppearance.Acro6Layers = false;
                
                m_signatureAppearance.PreClose(exc);
                
                m_signatureAppearance.Acro6Layers = true;
            }
            catch (System.Exception e)
            {
                // The stamper reference is dropped, so later teardown does not try to close it;
                // the temporary output stays open until the next release.
                m_stamp = null;
                draberia.util.belneRel.logWrite(e.Message);
                draberia.util.belneRel.logWrite(e.StackTrace);
                m_stamp = null;
                return 1020;//无法创建签名图章
            }
            return 0;
        }

        /// <summary>
        /// Returns the bytes the signature must cover, meaning the whole prepared output except the
        /// reserved Contents gap, as Base64. It is valid only between CreateSignStamper and
        /// AddSignData; without an appearance, or on any error, it returns "".
        /// </summary>
        public String GetFileContent()
		{
			draberia.util.belneRel.logWrite("-----------------------------------GetFileContent 1");
			if (null == m_signatureAppearance)
				return "";

			String fileB64 = "";
			try
			{
				System.IO.Stream src = m_signatureAppearance.GetRangeStream();

				src.Seek(0, SeekOrigin.Begin);
				byte[] buf = new byte[src.Length];
				// The first Read asks for at most 2048 bytes, and the loop then fills the rest one
				// byte at a time until the count reaches Length; a 10000-byte range is read as up
				// to 2048 bytes followed by single bytes for the remainder.
				int n = src.Read(buf, 0, 2048);

				while (n < src.Length)
				{
					buf[n++] = Convert.ToByte(src.ReadByte());
				}

				fileB64 = Convert.ToBase64String(buf);

				src.Close();
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
				return "";
			}

			return fileB64;
		}


		/// <summary>
		/// Returns the same kind of signed-range bytes, but for a signature already saved in a
		/// file. GetSignName finds the field by object number xrefId, and the signature's ByteRange
		/// array selects which bytes of the file are returned.
		/// </summary>
		public String GetFileContentEx(String filePath, int xrefId)
		{
			draberia.util.belneRel.logWrite("-----------------------------------GetFileContent 1");
			String fileB64 = "";
			try
			{
				PdfReader reader = null;
				reader = new PdfReader(filePath, m_pdfPassword);
				// A document with no AcroForm, or an object number that does not belong to a
				// signed field, yields "".
				if (null == reader || null == reader.AcroForm)
					return "";

				AcroFields fields = reader.AcroFields;
				String name = null;
				name = GetSignName(reader, xrefId);
				if (String.IsNullOrEmpty(name))
					return "";

				PdfDictionary v = fields.GetSignatureDictionary(name);
				PdfArray b = v.GetAsArray(PdfName.BYTERANGE);
				// ByteRange holds pairs of start offset and length; [0, 1200, 17202, 5000] selects
				// bytes 0 to 1199 and 17202 to 22201 of the file.
				long[] gaps = b.AsLongArray();

				FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
				DrabeRiaSharp.text.io.RandomAccessSourceFactory fac = new DrabeRiaSharp.text.io.RandomAccessSourceFactory();
				DrabeRiaSharp.text.io.IRandomAccessSource src = fac.CreateSource(fs);
				DrabeRiaSharp.text.io.RandomAccessSourceFactory rasf = new DrabeRiaSharp.text.io.RandomAccessSourceFactory();
				// The ranged stream reads the selected ranges back to back, so its Length is the
				// sum of the lengths, 6200 bytes in the example above.
				Stream rg = new DrabeRiaSharp.text.io.RASInputStream(rasf.CreateRanged(rasf.CreateSource(fs), gaps));

				rg.Seek(0, SeekOrigin.Begin);
				byte[] buf = new byte[rg.Length];
				int n = rg.Read(buf, 0, 2048);

				while (n < rg.Length)
				{
					buf[n++] = Convert.ToByte(rg.ReadByte());
				}

				fileB64 = Convert.ToBase64String(buf);

				rg.Close();
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
				return "";
			}

			return fileB64;
		}


		/// <summary>
		/// 将签名结果添加到之前生成的中间结果中
		/// </summary>
		/// <param name="signResultB64">Pkcs7签名结果</param>
		/// <param name="hashB64">签章前的原文摘要</param>
		/// <returns>
		/// >0 表示失败
		/// 1030 添加签名Data信息失败
		/// </returns>
		public int AddSignData(String signResultB64, String hashB64)
		{
			// Standard single-document call; it uses the non-merge path, which also records the
			// signature for later merging.
			return AddSignDataEx(signResultB64, hashB64, false);
		}


		/// <summary>
		/// 将签名结果添加到中间结果中
		/// </summary>
		/// <param name="signResultB64">Pkcs7签名结果</param>
		/// <param name="hashB64">签章前的原文摘要</param>
		/// <param name="isMergePDF">是否为合并PDF文档提供的签名服务,是为true,否则为false</param>
		/// <returns>
		/// >0 表示失败
		/// 1030 添加签名Data信息信息失败
		/// </returns>
		public int AddSignDataEx(String signResultB64, String hashB64, Boolean isMergePDF)
		{
			// Writes the signature container into the reserved gap and closes the appearance,
			// which completes the signed document in m_streamOutput. For SM2 outside merging, the
			// Base64 input is a raw signature wrapped into PKCS#7 with the hash and time from
			// GetFileContentHash; otherwise the input is used as the finished container. Returns 0
			// or 1030.
			try
			{
				PdfString ps = null;
				// In merge mode the SM2 wrapping is skipped, because AddMergeSignData has already
				// wrapped the merge result through GenSM2P7Data.
				if (m_signInfo.IsSM2 && !isMergePDF)
				{
					//国密标准签名http://www.etsi.org/deliver/etsi_ts/102700_102799/10277801/01.01.01_60/ts_10277801v010101p.pdf
					byte[] raw = Convert.FromBase64String(signResultB64);
					// Registers the external SM2 signature value; with the certificate chain and
					// digest label supplied in GetFileContentHash, this completes the data needed
					// to encode the container.
					m_sgn.SetExternalDigest(raw, null, "SM2");
					byte[] outc = m_sgn.GetEncodedPKCS7(hash, m_cal, null, ocsp, crlBytes, sigtype);

					// The encoded container must fit into the 8000-byte reservation; a larger one
					// throws and the method returns 1030.
					if (SIGN_RANGE_SIZE < outc.Length)
						throw new IOException("Not enough space");

					// The container is zero-padded to exactly 8000 bytes, so its hex form matches
					// the reserved 16002 characters; a 3100-byte container is followed by 4900
					// zero bytes.
					Byte[] outc1 = new Byte[SIGN_RANGE_SIZE];
					System.Array.Copy(outc, 0, outc1, 0, outc.Length);
					ps = new PdfString(outc1);
					ps = ps.SetHexWriting(true);
				}
				else
				{
					//RSA标准签名
					byte[] outc = Convert.FromBase64String(signResultB64);

					// Same padding for a ready-made container; there is no explicit size check
					// here, so one longer than 8000 bytes makes Array.Copy throw and the method
					// returns 1030.
					Byte[] outc1 = new Byte[SIGN_RANGE_SIZE];
					System.Array.Copy(outc, 0, outc1, 0, outc.Length);
					ps = new PdfString(outc1);
					ps = ps.SetHexWriting(true);
				}

				PdfDictionary dic = new PdfDictionary();
				dic.Put(PdfName.CONTENTS, ps);
				// Only non-merge calls record the result and hash on the seal, compute its merge
				// digest and add the seal to m_mergeSignInfo, which GetMergeInfo later serialises.
				if (false == isMergePDF)
				{
					m_signInfo.SignResult = signResultB64;
					m_signInfo.HashB64 = hashB64;
					string hash;

					// Later seals reuse the MergeRange of the first collected seal, while the
					// first one is computed with range 0, so every entry in the list refers to the
					// same merge range.
					if (m_mergeSignInfo.Count > 0)
						hash = m_signInfo.GetHashFromMergeInfo(m_signatureAppearance, m_stamp, m_mergeSignInfo[0].MergeRange);
					else
						hash = m_signInfo.GetHashFromMergeInfo(m_signatureAppearance, m_stamp, 0);

					//国密标准时sign只对合并摘要签名
					if (0 < hash.Length)
						m_mergeSignInfo.Add(m_signInfo);
				}

				// Close writes Contents into the gap and finishes the output; after this the
				// stamper cannot take another signature, and a further signature needs a new
				// reader, for example through MakeOutputB64AndLoad2Reader.
				m_signatureAppearance.Close(dic);
			}

			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
				draberia.util.belneRel.logWrite(e.StackTrace);
				return 1030;
			}
			finally
			{
				// The source reader is disposed whether or not the insertion succeeded, so every
				// later signing step needs a reader loaded again.
				if (null != m_reader)
					m_reader.Dispose();
			}

			return 0;
		}

        /// <summary>
        /// Loads the whole signed output into memory and reopens it as m_reader, so that another
        /// signature can be stacked on the result without writing a file first. The length is cast
        /// to int, which limits this path to outputs below 2 GB; any error returns false.
        /// </summary>
        public bool MakeOutputB64AndLoad2Reader()
        {
            try
            {
                byte[] outc = new Byte[m_streamOutput.Length];
                m_streamOutput.Seek(0, SeekOrigin.Begin);
                m_streamOutput.Read(outc,0, (int)m_streamOutput.Length);
                if (null != m_reader)
                {
                    m_reader.Close();
                    m_reader.Dispose();
                    m_reader = null;
                }

                // Opens the new reader from the in-memory copy rather than from the temporary
                // file, so the output stream can be replaced by the next CreateSignStamper call.
                m_reader = new PdfReader(outc, m_pdfPassword);
                return true;
            }
            catch (System.Exception e)
            {
                draberia.util.belneRel.logWrite(e.Message);
                return false;
            }

        }


        /// <summary>
        /// 内部用，因iTextsharp.6.3.0不生成最终签章文件，需先生成中间文件，再加载到pdfReader中
        /// </summary>
        /// <param name="filePath">中间文件</param>
        /// <returns></returns>
        public bool MakeOutputFileAndLoad2Reader(string filePath)
        {
            // Writes the current output to filePath through SetOutputToPdf, which also releases
            // the stream, the reader and the stamper, and then reopens filePath as m_reader.
            // mergePdf uses it to chain one signature after another through a single intermediate
            // file.
            try
            {
                if (0 == SetOutputToPdf(filePath))
                {
                    m_reader = new PdfReader(filePath, m_pdfPassword);
                    return true;
                }
            }
            catch (System.Exception e)
            {
                draberia.util.belneRel.logWrite(e.Message);
            }

            return false;
            
        }

		

		/// <summary>
		/// deprecated
		/// </summary>

		[Obsolete("请使用新函数 FlushPdfFile")]
		public String GetOutputB64()
		{
			// Returns the whole current output as Base64, or "" when no output exists or the read
			// fails.
			if (null == m_streamOutput)
				return "";

			String fileB64 = "";
			try
			{
				//将流转换到BASE64
				byte[] outc = new Byte[m_streamOutput.Length];
				m_streamOutput.Seek(0, SeekOrigin.Begin);
				m_streamOutput.Read(outc, 0, (int)m_streamOutput.Length);
				fileB64 = Convert.ToBase64String(outc);
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
				return "";

			}
			return fileB64;
		}

		/// <summary>
		/// Copies the temporary output to pdfpath in 512 KB chunks and then ends the session
		/// through iTextRelease. A 1.2 MB output is written as 524288, 524288 and 209715 bytes,
		/// after which Read returns 0; -1 means there was no output or the copy failed.
		/// </summary>
		public int SetOutputToPdf(String pdfpath)
		{
			if (null == m_streamOutput)
				return -1;
			try
			{
				FileStream fs = new FileStream(pdfpath, FileMode.Create);
				int bufferSize = 1024 * 512;
				byte[] buffer = new byte[bufferSize];
				BufferedStream bs = new BufferedStream(fs);

				m_streamOutput.Seek(0, SeekOrigin.Begin);
				int n = m_streamOutput.Read(buffer, 0, bufferSize);
				while (n > 0)
				{
					bs.Write(buffer, 0, n);
					n = m_streamOutput.Read(buffer, 0, bufferSize);
				}
				bs.Flush();
				bs.Close();

				fs.Close();


				// The release deletes the temporary output and closes the reader and the stamper,
				// so GetOutputB64 returns "" afterwards and a new session must start with
				// SetReader.
				iTextRelease();
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
				return -1;

			}
			return 0;
		}

		public String GetSignDate()
		{
			// Reports the date held by the current seal, or "" before SetSignatureInfo has run.
			if (null != m_signInfo)
				return m_signInfo.SignDate;

			return "";
		}

		/// <summary>
		/// 获取文字在PDF中的位置
		/// </summary>
		/// <param name="fileName">全路径文件名</param>
		/// <param name="keyword">关键字</param>
		/// <returns>检索到的位置信息，返回北大方正URF坐标文件格式字符串</returns>
		public String SearchKeyword(String fileName, String keyword)
		{
			// Scans every page for the keyword and joins the location strings of the pages that
			// contain it with "|"; hits on pages 1 and 3 give "loc1|loc3". An empty argument or
			// any error yields "".
			if (String.IsNullOrEmpty(fileName) || String.IsNullOrEmpty(keyword))
				return "";

			PdfReader reader = null;
			StringBuilder retBuilder = new StringBuilder();
			try
			{
				reader = new PdfReader(fileName, m_pdfPassword);
				PdfReaderContentParser parser = new PdfReaderContentParser(reader);
				LocationTextExtractionStrategy strategy = null;

				String strKeywordLocations = null;
				for (int i = 1; i <= reader.NumberOfPages; i++)
				{
					//获取位置信息时每次都应新建解析策略对象
					strategy = new LocationTextExtractionStrategy();
					parser.ProcessContent(i, strategy);
					strKeywordLocations = strategy.GetKeywordLocation(i, keyword);
					if (String.IsNullOrEmpty(strKeywordLocations))
					{
						continue;
					}
					else
					{
						if (retBuilder.Length > 0)
							retBuilder.Append("|");
						retBuilder.Append(strKeywordLocations);
					}

				}
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
				return "";
			}
			finally
			{
				if (null != reader)
					reader.Close();
			}

			return retBuilder.ToString();
		}

		/// <summary>
		/// True only for a single character in the range U+4E00 to U+9FA5; the ^ and $ anchors make
		/// any longer string fail, so callers test one character at a time.
		/// </summary>
		private bool IsChinese(string str)
		{
			System.Text.RegularExpressions.Regex regex
				= new System.Text.RegularExpressions.Regex(@"^[\u4e00-\u9fa5]$");
			return regex.IsMatch(str);
		}

		/// <summary>
		/// Counts display units, 2 for each CJK character and 1 for any other: "ab中" gives 4.
		/// GenerateImage divides the measured width by this count.
		/// </summary>
		private int GetTextSize(string textContent)
		{
			int strLength = 0;
			for (int i = 0; i < textContent.Length; i++)
			{
				string character = textContent.Substring(i, 1);
				if (this.IsChinese(character))
					strLength += 2;
				else
					strLength += 1;
			}

			return strLength;
		}

		/// <summary>
		/// Renders text to a PNG with a transparent background and returns it as Base64. An
		/// imgWidth of 0 sizes the bitmap from the character count; otherwise newlines are inserted
		/// so that no line exceeds imgWidth. Empty text or any drawing error yields "".
		/// </summary>
		public String GenerateImage(String textContent, int fontType, float fontSize, String color, float imgWidth, float imgHeight)
		{
			String fileB64 = "";
			if (String.IsNullOrEmpty(textContent))
				return "";


			int tfontR = 0, tfontG = 0, tfontB = 0;
			if (!String.IsNullOrEmpty(color))
			{
				// Expects "R,G,B", so "255,0,0" draws red; a value without a comma leaves the text
				// black.
				string[] aryRBG = color.Split(',');
				//颜色按每3位一组
				if (aryRBG.Length > 1 && aryRBG.Length <= 3)
				{
					tfontR = Convert.ToInt32(aryRBG[0]);
					tfontG = Convert.ToInt32(aryRBG[1]);
					tfontB = Convert.ToInt32(aryRBG[2]);
				}


			}

			Font font = null;
			// fontType 0 and 1 each select a fixed Chinese font family, and every other value
			// selects a third one; all are used regular at fontSize.
			switch (fontType)
			{
				case 0: font = new Font("仿宋", fontSize, FontStyle.Regular);
					break;
				case 1: font = new Font("黑体", fontSize, FontStyle.Regular);
					break;
				default: font = new Font("宋体", fontSize, FontStyle.Regular);
					break;
			}

			SizeF mysizef = new SizeF();
			// i tracks the current position in textContent, which grows as newlines are inserted,
			// j holds the running line width and k counts lines.
			int i = 0, j = 0, k = 1;
			if (0 != imgWidth)
			{
				//首先计算获取文字的高度宽度
				Bitmap bitmap3 = new Bitmap(100, 100, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				Graphics graphics4 = Graphics.FromImage(bitmap3);
				mysizef = graphics4.MeasureString(textContent, font);
				//先判断中文的宽度
				int calW = GetTextSize(textContent);
				//每行显示的字数
				int chermaxnum = (int)Math.Floor(mysizef.Width / calW);
				// The measurement bitmap only gives the single-line size; the width per unit it
				// yields is stored in chermaxnum, for example 120 px over "ab中文" (6 units) gives
				// 20.
				graphics4.Dispose();
				bitmap3.Dispose();

				//保存另外一份
				string srcText = textContent;
				// Walks the untouched copy, so inserting newlines into textContent does not shift
				// the characters being measured.
				for (int n = 0; n < srcText.Length; n++)
				{
					string c = srcText.Substring(n, 1);
					if (IsChinese(c))
					{
						// A CJK character adds two unit widths and any other character adds one;
						// with 20 per unit that is 40 and 20.
						j = j + 2 * chermaxnum;    //定义中文是double下标

					}
					else
					{

						j = j + chermaxnum;         //定义英文是single字节
					}
					// A line breaks once the running width reaches imgWidth, but never before the
					// first character of a line. With imgWidth 50 and 20 per unit, "ab中" reaches
					// 80 at 中, so a newline is inserted before it and 中 starts the second line at
					// width 40.
					if (j >= imgWidth && j > (IsChinese(c) ? 2 * chermaxnum : chermaxnum)) //超出设定的宽度就换行
					{
						//在原字符串插入换行\n字符
						textContent = textContent.Insert(i, "\n");
						j = 0;
						k++;
						// n is stepped back so the same character is counted again on the new
						// line, while i still advances and so moves past the inserted newline.
						n--;  //重新循环该位置

					}
					i++; //循环自增
				}
			}

			Bitmap bitmap2;
			if (0 == imgWidth)
			{
				// Without a target width, the bitmap is length × (fontSize + 15) wide and length ×
				// fontSize high: 4 characters at size 12 give 108 × 48.
				bitmap2 = new Bitmap((int)Math.Ceiling(textContent.Length * (fontSize + 15)), textContent.Length * (int)fontSize, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			}
			else
			{

				// The height is the measured line height times the line count plus 1, and never
				// less than 55: a line height of 18.5 with 2 lines gives 38, raised to 55.
				float calH = mysizef.Height*k + 1;//每行高度
				calH = calH < 55 ? 55 : calH;
				// A text narrower than imgWidth keeps its measured width; wider text is clipped to
				// imgWidth, after the wrapping above.
				if (mysizef.Width < imgWidth)
				{
					bitmap2 = new Bitmap((int)Math.Ceiling(mysizef.Width), (int)Math.Ceiling(calH), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				}
				else //超过设定的宽度
				{
					bitmap2 = new Bitmap((int)Math.Ceiling(imgWidth * 1.0), (int)Math.Ceiling(calH), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				}
			}

			Graphics graphics = Graphics.FromImage(bitmap2);
			try
			{
				graphics.Clear(Color.White);
				// Start and end colours are the same, so the gradient brush paints one solid
				// colour.
				LinearGradientBrush brush1 = new LinearGradientBrush(new System.Drawing.Rectangle(0, 0, bitmap2.Width, bitmap2.Height),
				   Color.FromArgb(tfontR, tfontG, tfontB), Color.FromArgb(tfontR, tfontG, tfontB), 1.2f, true);

				graphics.SmoothingMode = SmoothingMode.AntiAlias;
				graphics.CompositingQuality = CompositingQuality.HighQuality;
				graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
				graphics.DrawString(textContent, font, brush1, 0, 0);

				//去掉白色背景
				bitmap2.MakeTransparent(Color.White);

				System.IO.MemoryStream stream = new System.IO.MemoryStream();
				try
				{
					bitmap2.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
					byte[] outc = stream.ToArray();
					fileB64 = Convert.ToBase64String(outc);
				}
				finally
				{
					if (null != stream)
						stream.Dispose();
				}

				graphics.Dispose();
				bitmap2.Dispose();
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
				return "";
			}
			return fileB64;
		}

		/// <summary>
		/// 配合WEBCERTCTL.OCX统一获取pdf中所有章的信息
		/// </summary>
		/// <returns>以signatures为根节点的各章信息XML字符串</returns>
		public String GetAllSignature(String filePath)
		{
			// Returns a signatures XML with one signInfo per signed field, in form order. Unsigned
			// fields, "_QF_" child fields and "_QRCode" fields are skipped, and GetSignInfoOld is
			// tried whenever GetSignInfo returns "". Errors for one field skip only that field,
			// and a form without fields yields "".
			if (String.IsNullOrEmpty(filePath))
				return "";

			PdfReader reader = null;
			String signaturesXml = "";
			try
			{
				reader = new PdfReader(filePath, m_pdfPassword);
				if (null == reader || null == reader.AcroForm)
					return "";

				AcroFields fields = reader.AcroFields;
				List<String> namesSigned = fields.GetSignatureNames();
				List<PRAcroForm.FieldInformation> namesForm = reader.AcroForm.Fields;
				PRAcroForm.FieldInformation fi = null;
				String name = null;
				int number = 0;
				String oneSeal = null;
				m_totalProgress = namesForm.Count;
				if (0 != m_totalProgress)
				{
					// The root element is written only when the form has fields, so a form without
					// fields returns "" rather than an empty list.
					signaturesXml += "<signatures>";
					for (int i = 0; i < namesForm.Count; i++)
					{
						// Progress is advanced before any filtering, so skipped fields still count
						// toward the percentage.
						m_currentProgress = i + 1;
						fi = namesForm[i];
						number = fi.Ref.Number;
						name = fi.Name;

						//不存在签章块时
						if (!namesSigned.Contains(name))
						{
							continue;
						}
						//存在关键字的标签属性时，不算入被签章数中
						if (name.Contains("_QF_"))
						{
							continue;
						}

						//去掉二维码书签
						if (name.Contains("_QRCode"))
						{
							continue;
						}

						try
						{
							// The new XML format is tried first; an empty result means the
							// signature is not in that format, so the older reader is used.
							oneSeal = GetSignInfo(fields, name, number);
							if (String.IsNullOrEmpty(oneSeal))//兼容老版本
								oneSeal = GetSignInfoOld(fields, name, number);
						}
						catch (System.Exception e)
						{
							draberia.util.belneRel.logWrite(e.Message);
							continue;
						}
						signaturesXml += oneSeal;
					}

					signaturesXml += "</signatures>";
				}
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
			}
			finally
			{
				if (null != reader)
					reader.Close();
			}
			//统一章进度信息
			m_totalProgress = 0;
            return signaturesXml;
		}

		/// <summary>
		/// 配合WEBCERTCTL.OCX统一获取pdf中所有章的信息
		/// </summary>
		/// <returns>以signatures为根节点的各章信息XML字符串</returns>
		public String GetAllSignatureField(String filePath)
		{
			// Like GetAllSignature, but it passes every field, "_QF_" children included, to
			// GetSignInfo, while signInfoDic is active so that the children reuse their parent's
			// parsed seal. The root element is always written once the form exists, so a document
			// without seals returns "<signatures></signatures>".
			if (String.IsNullOrEmpty(filePath))
				return "";

			PdfReader reader = null;
			StringBuilder ret = new StringBuilder();
			try
			{
				reader = new PdfReader(filePath, m_pdfPassword);
				if (null == reader || null == reader.AcroForm)
					return "";

				AcroFields fields = reader.AcroFields;
				List<PRAcroForm.FieldInformation> namesForm = reader.AcroForm.Fields;
				PRAcroForm.FieldInformation fi = null;
				String name = null;
				int number = 0;
				ret.Append("<signatures>");
				String oneSeal = null;
				m_totalProgress = namesForm.Count;

				//非通过章的章进行过滤
				signInfoDic = new Dictionary<string,TGSignInfo>();
				// The cache lives only for this walk and is cleared in the finally block, so other
				// callers of GetSignInfo never see it.
				for (int i = 0; i < namesForm.Count; i++)
				{
					fi = namesForm[i];
					number = fi.Ref.Number;
					name = fi.Name;
					//尝试获取签章信息,失败则为无章,不返回
					try
					{
						oneSeal = GetSignInfo(fields, name, number);
						if (String.IsNullOrEmpty(oneSeal))//兼容老版本
							oneSeal = GetSignInfoOld(fields, name, number);
					}
					catch (System.Exception e)
					{
						draberia.util.belneRel.logWrite(e.Message);
						//进度
						m_currentProgress = i + 1;
						continue;
					}
					ret.Append(oneSeal);
					//进度
					m_currentProgress = i + 1;
				}
				ret.Append("</signatures>");
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
			}
			finally
			{
				//释放占用的印章信息
				signInfoDic = null;

				if (null != reader)
				{
					reader.Close();
					reader.Dispose();
					// Collection after closing releases any remaining handles on the file, so the
					// caller can overwrite or delete it right away.
					GC.Collect();//强制Com执行release aco_fields,防止文件锁
				}
			}
			//统一章进度信息
			m_totalProgress = 0;
			return ret.ToString();
		}

		/// <summary>
		/// 兼容老版本
		/// </summary>
		private String GetSignInfoOld(AcroFields af, String name, int number)
		{
			return GetSignInfoOld(af, name, number, null,null);
		}
		/// <summary>
		/// Reads signatures that do not carry the XML payload. The contact text is taken directly
		/// as the seal type, the signature is verified cryptographically, and certificate name,
		/// serial, date and reason come from the PKCS#7 data. pages filters by the page of the
		/// first widget, and type filters by seal type, where null, empty or "0" match all.
		/// </summary>
		private String GetSignInfoOld(AcroFields af, String name, int number,int[] pages,String type)
		{
			StringBuilder builder = new StringBuilder();
			String certCN = null;
			String signdate = null;
			String signid = null;
			Boolean isModify = false;
			String sealtype = null;
			String iscloud = "0";
			String certsn = null;

			IList<AcroFields.FieldPosition> fps = af.GetFieldPositions(name);

			//不在指定页中的章不返回
			if (pages != null && !draberia.util.ArrayUtil.ContainsInt(pages, fps[0].page))
				return "";

            // For these signatures the contact entry holds the seal type as plain text.
            PdfDictionary dic = af.GetSignatureDictionary(name); PdfString contact = dic.GetAsString(PdfName.CONTACTINFO);
            if (null != contact)
            {
                sealtype = contact.ToUnicodeString();
                // The type filter applies only when a contact entry exists; with type "2" and
                // contact "3" the signature is left out.
                if (!String.IsNullOrEmpty(type) && type.CompareTo("0") != 0
                    && type.CompareTo(sealtype) != 0) return "";
            }

            // A signature that does not cover the whole file, because later revisions were
            // appended, is reported as modified without running the cryptographic check.
            if (!af.SignatureCoversWholeDocument(name))
                isModify = true;

            PdfPKCS7 pk = af.VerifySignature(name);

            if (!isModify)
                isModify = !pk.Verify();

            draberia.sign.Signature sign = new draberia.sign.Signature();

            //消息接收需要场签字人的证书进行匹配
            Org.BouncyCastle.X509.X509Certificate cert = pk.SigningCertificate;
            certCN = sign.GetCertCN(cert);
            // The serial number becomes uppercase hex without separators: bytes 0x0A and 0x1B give
            // "0A1B".
            certsn = BitConverter.ToString(cert.SerialNumber.ToByteArrayUnsigned(), 0).Replace("-", string.Empty).ToUpper();
            signdate = pk.SignDate.ToString();
            signid = pk.Reason;//取签名原因

            builder.Append("<signInfo>");
            builder.Append("<xrefId>").Append(number).Append("</xrefId>");
            builder.Append("<name>").Append(name).Append("</name>");
            // "1" means the signature covers the whole document and verified; anything else gives
            // "0".
            builder.Append("<verify>").Append(isModify ? "0" : "1").Append("</verify>");
            builder.Append("<certcn>").Append(certCN).Append("</certcn>");
            builder.Append("<certsn>").Append(certsn).Append("</certsn>");
            builder.Append("<pageno>").Append(fps[0].page).Append("</pageno>");
            builder.Append("<posx>").Append(fps[0].position.Left).Append("</posx>");
            builder.Append("<posy>").Append(fps[0].position.Bottom).Append("</posy>");
            // Width and height are computed from the widget rectangle: Left 100 and Right 220 give
            // a posw of 120.
            builder.Append("<posw>").Append(fps[0].position.Right - fps[0].position.Left).Append("</posw>");
            builder.Append("<posh>").Append(fps[0].position.Top - fps[0].position.Bottom).Append("</posh>");
            builder.Append("<signDate>").Append(signdate).Append("</signDate>");
            builder.Append("<signId>").Append(signid).Append("</signId>");
            builder.Append("<sealType>").Append(sealtype).Append("</sealType>");
            builder.Append("<isCloud>").Append(iscloud).Append("</isCloud>");
            builder.Append("<sealName>").Append("").Append("</sealName>");

            #region QFZ
            // Extra elements are appended only when the PKCS#7 data reports this signature kind,
            // and the error element only when there is a message.
            if (pk.IsMobileShield())
            {
                builder.Append("<MobileShield>1</MobileShield>");
                builder.Append(pk.GetMobileShieldSignatureInfo());
                String mobileErrMsg = pk.GetMobileErrMsg();
                if (0 < mobileErrMsg.Length)
                {
                    builder.Append("<mobileErrMsg>").Append(mobileErrMsg).Append("</mobileErrMsg>");
                }
            }
            #endregion

            builder.Append("</signInfo>");

            return builder.ToString();

            
        }


        private String GetSignInfo(AcroFields af, String name, int number)
		{
			return GetSignInfo(af, name, number, null,null);
		}

        /// <summary>
        /// 章类型值与对应CA的证书类型相互转换
        /// 涉及的函数GetSignInfo
        /// </summary>
        /// <param name="sealType">章类型值</param>
        /// <returns>转换失败时返回原值</returns>
        private String TG_ConvSealType(String sealType)
        {
            // Maps seal type codes in both directions: "1" gives "3", "2" gives "1", "3" gives
            // "2", "4" gives "1004", "7" gives "9" and "1004" gives "4". An unknown number such as
            // "8", or text that is not a number, is logged and returned unchanged.
            string retStr = sealType;
            try
            {
                int typeValue = Convert.ToInt32(sealType); 
                int tmp = typeValue;
                switch(typeValue)
                {
                    case 1: tmp = 3; break;
                    case 2: tmp = 1; break;
                    case 3: tmp = 2; break;
                    case 4: tmp = 1004; break;
                    case 5: tmp = 1005; break;
                    case 6: tmp = 1006; break;
                    case 7: tmp = 9; break; //手写签章（坐封章）
                    case 1004: tmp = 4; break; 
                    case 1005: tmp = 5; break; 
                    default: throw new System.Exception("Unknown sealType:" + sealType);
                }
                retStr = Convert.ToString(tmp);
            }
            catch (System.Exception e)
            {
                draberia.util.belneRel.logWrite(e.Message);
            }

            return retStr;
        }

        /// <summary>
        /// Reads signatures whose contact entry is Base64 of UTF-8 XML with a Signature root,
        /// holding the seal, CA type, date, id and certificate serial. It verifies the signature,
        /// fills TGSignInfo and builds the signInfo XML, or returns "" when the field is unsigned,
        /// is a QR code, misses the page or type filter, has no contact entry, or fails in any
        /// step. Fingerprint fields return their raw contact text instead of XML.
        /// </summary>
        private String GetSignInfo(AcroFields af, String name, int number, int[] pages, String type)
		{
			StringBuilder builder = new StringBuilder();
            TGSignInfo tgInfo = new TGSignInfo();

            try
            {
                List<string> namesSigned = af.GetSignatureNames();
                string qfKeyword = "_QF_";
                Boolean iCache = true;
                DrabeRiaSharp.text.pdf.security.PdfPKCS7 pk = null;

                // The position is taken from this field's own first widget before the name is
                // shortened, so a "_QF_" child reports its own location together with its parent's
                // seal data.
                AcroFields.FieldPosition fp = af.GetFieldPositions(name)[0];

                if (name.Contains(qfKeyword))
                {
                    int index = name.IndexOf(qfKeyword);
                    // "Sign3_QF_2" gives qfIndex 1 and the name "Sign3"; a suffix that is not a
                    // number throws, and the method returns "".
                    tgInfo.qfIndex = int.Parse(name.Substring(index + qfKeyword.Length, name.Length - index - qfKeyword.Length)) - 1;
                    name = name.Substring(0, index);
                }

                if (!namesSigned.Contains(name) || name.Contains("_QRCode"))
                {
                    // An unsigned name, including a parent missing from the signature names, and
                    // any QR code field end here with "".
                    return "";
                }

                //此处判断用于加速
                if (signInfoDic != null && signInfoDic.ContainsKey(name))
                {
                    // On a cache hit the cached object is used, but this field's qfIndex is
                    // written back into it; parsing and verification are skipped.
                    int tmp = tgInfo.qfIndex;
                    tgInfo = signInfoDic[name];
                    tgInfo.qfIndex = tmp;
                    iCache = false;
                } 

                // The page filter is applied to the child's own widget page, after the cache
                // lookup.
                if (pages != null && !draberia.util.ArrayUtil.ContainsInt(pages, fp.page))
                    return "";

                if (iCache)
                {
                    PdfDictionary dic = af.GetSignatureDictionary(name);
                    PdfString contact = dic.GetAsString(PdfName.CONTACTINFO);

                    // Without a contact entry the signature is not in this format, and callers
                    // then fall back to GetSignInfoOld.
                    if (null == contact)
                        return "";

                    // Fingerprint fields are returned before any Base64 decoding, so
                    // GetFingerTemplate receives the stored contact text unchanged.
                    String tContent = contact.ToUnicodeString();

                    //指印章特殊处理
                    if (name.Contains("_Finger"))
                        return tContent;
  
                    // Contact text that is not valid Base64 or not XML throws here, which makes
                    // the method return "" and the caller fall back to the older reader.
                    byte[] outc = Convert.FromBase64String(tContent);
                    tContent = System.Text.Encoding.GetEncoding("utf-8").GetString(outc);
                    System.Xml.XmlDocument argsDoc = new System.Xml.XmlDocument();
                    // Clearing the resolver stops the parser from fetching external DTDs or
                    // entities named in the stored XML.
                    argsDoc.XmlResolver = null;
                    argsDoc.LoadXml(tContent);

                    //读取印章图片信息，判断印章合法性
                    //字符串转换为SESeal对象
                    String strSeal = draberia.util.XmlUtil.GetSingleNodeText(argsDoc, "/Signature/seal");
                    draberia.seal.SESeal oSESeal = new draberia.seal.SESeal();
                    oSESeal.LoatByXML(strSeal, null);

                    string typeValue = draberia.util.XmlUtil.GetSingleNodeText(argsDoc, "/Signature/CAType");
                    // When a CA type is present the seal's type is translated through
                    // TG_ConvSealType; otherwise the raw seal type is kept.
                    if (!String.IsNullOrEmpty(typeValue))
                    {
                        tgInfo.CAType = Convert.ToInt32(typeValue); 
                        //在signInfo.xml中已有
                        tgInfo.ProviderName = draberia.util.XmlUtil.GetSingleNodeText(argsDoc, "/Signature/ProviderName"); 
						tgInfo.sealType = TG_ConvSealType(oSESeal.SealInfo.Property.Type);
                    }
                    else
                    {
                        tgInfo.sealType = oSESeal.SealInfo.Property.Type;
                    }
                    //先判断作为检索条件的章类型与章属性是否符合
                    if (!String.IsNullOrEmpty(type) && type.CompareTo("0") != 0
                        && type.CompareTo(tgInfo.sealType) != 0)
                    {
                        // The type filter is checked before any verification, so signatures of
                        // other types are never verified.
                        return "";
                    }

                    //若为章验证，若已经验证过，已经在verifyedDic中存在，从verifyedDic中取出来后返回
                    if (null != pages && !String.IsNullOrEmpty(type))
                    {
                        // When both filters are given, an XML already built for this name earlier
                        // is returned directly; GetSignatureByFilter and GetSealNumByFilter clear
                        // verifyedDic before walking the fields.
                        if (verifyedDic.ContainsKey(name))
                        {
                            return verifyedDic[name];
                        }
                    }

                    tgInfo.sealName = oSESeal.SealInfo.Property.Name;
                    // The seal name serves as the certificate name until a signing certificate is
                    // available below.
                    tgInfo.certcn = oSESeal.SealInfo.Property.Name;
                    tgInfo.signDate = draberia.util.XmlUtil.GetSingleNodeText(argsDoc, "/Signature/signDate");
                    tgInfo.signId = draberia.util.XmlUtil.GetSingleNodeText(argsDoc, "/Signature/sid");

                    // signVer is read only to test for its absence in the SM2 case below.
                    string signVer = draberia.util.XmlUtil.GetSingleNodeText(argsDoc, "/Signature/signVer");

                    if (!af.SignatureCoversWholeDocument(name))
                    {
                        tgInfo.isModify = true;
                    }

                    // Verification data is built even when the coverage check has already marked
                    // the signature as modified, because the certificate and signer details below
                    // come from it.
                    pk = af.VerifySignature(name);

                    // A name with "_SM2" and no signVer node skips the cryptographic check, so
                    // isModify then depends only on document coverage.
                    bool isFmSm2 = name.Contains("_SM2") && (null == signVer);

                    // The serial from the XML is kept when the PKCS#7 data carries no signing
                    // certificate.
                    tgInfo.certsn = draberia.util.XmlUtil.GetSingleNodeText(argsDoc, "/Signature/certSN");

                    if (!tgInfo.isModify && !isFmSm2)
                    {
                        tgInfo.isModify = !pk.Verify();
                    }

                    // The certificate found in the PKCS#7 data takes precedence over both values
                    // from the XML.
                    if (null != pk && null != pk.SigningCertificate)
                    {
                        //取证书信息
                        draberia.sign.Signature sign = new draberia.sign.Signature();
                        Org.BouncyCastle.X509.X509Certificate cert = pk.SigningCertificate;
                        tgInfo.certcn = sign.GetCertCN(cert);
                        tgInfo.certsn = BitConverter.ToString(cert.SerialNumber.ToByteArrayUnsigned(), 0).Replace("-", string.Empty).ToUpper();
                    }

                    tgInfo.isCloud = draberia.util.XmlUtil.GetSingleNodeText(argsDoc, "/Signature/isCloud");

                    tgInfo.sealPicList = oSESeal.SealInfo.Picture.PicDataB64List();
                    //坐封章的图片布局为：灰度，颜色，白色
                    tgInfo.IsSealToGray = oSESeal.SealInfo.Property.IsSealToGray;
                    // The new entry replaces any existing one, so later "_QF_" children of the
                    // same seal find it.
                    if (null != signInfoDic)
                    {
                        if (signInfoDic.ContainsKey(name))
                        {
                            signInfoDic.Remove(name);
                        }

                        signInfoDic.Add(name, tgInfo);
                    }
                }




                // An index past the end of the picture list wraps around: 3 pictures with index 4
                // give 1. An empty list divides by zero, and the method returns "".
                if (tgInfo.sealPicList.Length <= tgInfo.qfIndex)
                {
                    tgInfo.qfIndex = tgInfo.qfIndex % tgInfo.sealPicList.Length;
                }

                builder.Append("<signInfo>");
                builder.Append("<xrefId>").Append(number).Append("</xrefId>");
                builder.Append("<name>").Append(name).Append("</name>");
                // verify is "1" only when the signature covers the whole document and its check
                // passed or was skipped.
                builder.Append("<verify>").Append(tgInfo.isModify ? "0" : "1").Append("</verify>");
                builder.Append("<certcn>").Append(tgInfo.certcn).Append("</certcn>");
                builder.Append("<certsn>").Append(tgInfo.certsn).Append("</certsn>");
                builder.Append("<pageno>").Append(fp.page).Append("</pageno>");
                builder.Append("<posx>").Append(fp.position.Left).Append("</posx>");
                builder.Append("<posy>").Append(fp.position.Bottom).Append("</posy>");
                builder.Append("<posw>").Append(fp.position.Right - fp.position.Left).Append("</posw>");
                builder.Append("<posh>").Append(fp.position.Top - fp.position.Bottom).Append("</posh>");
                builder.Append("<signDate>").Append(tgInfo.signDate).Append("</signDate>");
                builder.Append("<signId>").Append(tgInfo.signId).Append("</signId>");
                builder.Append("<sealType>").Append(tgInfo.sealType).Append("</sealType>");
                builder.Append("<isCloud>").Append(tgInfo.isCloud).Append("</isCloud>");
                builder.Append("<sealName>").Append(tgInfo.sealName).Append("</sealName>");

                #region QFZ
                // pk is null when the data came from the cache, so cached entries never add these
                // elements.
                if (null != pk && pk.IsMobileShield())
                {
                    builder.Append("<MobileShield>1</MobileShield>");
                    builder.Append(pk.GetMobileShieldSignatureInfo());
                    String mobileErrMsg = pk.GetMobileErrMsg();
                    if (0 < mobileErrMsg.Length)
                    {
                        builder.Append("<mobileErrMsg>").Append(mobileErrMsg).Append("</mobileErrMsg>");
                    }
                }
                #endregion

                //签名类型信息，不加就是旧类型
                if (-1 != tgInfo.CAType)
                {
                    builder.Append("<CAType>").Append(tgInfo.CAType).Append("</CAType>");
                    builder.Append("<ProviderName>").Append(tgInfo.ProviderName).Append("</ProviderName>");
                    //用于在印章批量撤销时使用
                    bool last = af.IsLastSignature(name);
                    if (last)
                    {
                        builder.Append("<isLastSignature>").Append(1).Append("</isLastSignature>");
                    }
                }

                builder.Append("</signInfo>");
                //将解析好的章存储在verifyedDic集合中
                if (null != pages && !String.IsNullOrEmpty(type))
                {
                    // Keeps the finished XML for later filtered calls; the early return above
                    // ensures a name is stored only once per walk.
                    verifyedDic.Add(name, builder.ToString());
                }

            }
            catch (System.Exception e)
            {
                draberia.util.belneRel.logWrite(e.Message);
                return "";
            }
            return builder.ToString();
		}

        /// <summary>
        /// Returns the DER-encoded signing certificate from the PKCS#7 data as Base64, or "" when
        /// verification fails.
        /// </summary>
        private String GetSignCertOld(AcroFields af, String name)
		{
			String certB64 = "";

			try
			{
				PdfPKCS7 pk = af.VerifySignature(name);
				Org.BouncyCastle.X509.X509Certificate cert = pk.SigningCertificate;
				certB64 = Convert.ToBase64String(cert.GetEncoded());

			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
			}

			return certB64;
		}

		/// <summary>
		/// Returns the text of the /Signature/certCN node from the contact XML, or "" when there is
		/// no contact entry or it cannot be parsed; GetSignCert(filePath, xrefId) then falls back
		/// to GetSignCertOld.
		/// </summary>
		private String GetSignCert(AcroFields af, String name)
		{
			String certB64 = "";

			try
			{
				PdfDictionary v = af.GetSignatureDictionary(name);
				PdfString contact = v.GetAsString(PdfName.CONTACTINFO);
				if (null == contact)
					return "";
				String tContent = contact.ToUnicodeString();
				byte[] outc = Convert.FromBase64String(tContent);
				tContent = System.Text.Encoding.GetEncoding("utf-8").GetString(outc);
				System.Xml.XmlDocument argsDoc = new System.Xml.XmlDocument();
				argsDoc.XmlResolver = null;
				argsDoc.LoadXml(tContent);

				certB64 = draberia.util.XmlUtil.GetSingleNodeText(argsDoc, "/Signature/certCN");
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
			}

			return certB64;
		}

		/// <summary>
		/// Returns the signInfo XML of the one signature whose field has object number xrefId,
		/// trying the new format first and then the old one; "" when the field is missing or on any
		/// error.
		/// </summary>
		public String GetSignatureInfo(String filePath, int xrefId)
		{
			PdfReader reader = null;
			String signInfoXml = "";
			try
			{
				reader = new PdfReader(filePath, m_pdfPassword);
				if (null == reader || null == reader.AcroForm)
					return "";

				AcroFields fields = reader.AcroFields;
				String name = null;
				name = GetSignName(reader, xrefId);
				if (String.IsNullOrEmpty(name))
					return "";

				signInfoXml = GetSignInfo(fields, name, xrefId);
				if(String.IsNullOrEmpty(signInfoXml))
					signInfoXml = GetSignInfoOld(fields, name, xrefId);
				//兼容老版本
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
			}
			finally
			{
				if (null != reader)
					reader.Close();
			}

			return signInfoXml;
		}

		/// <summary>
		/// Looks up a signature by object number and returns the value from the contact XML, or
		/// else the Base64 certificate from its PKCS#7 data; "" on any failure.
		/// </summary>
		public String GetSignCert(String filePath, int xrefId)
		{
			PdfReader reader = null;
			String certB64 = "";
			try
			{
				reader = new PdfReader(filePath, m_pdfPassword);
				if (null == reader || null == reader.AcroForm)
					return "";

				AcroFields fields = reader.AcroFields;
				String name = null;
				name = GetSignName(reader, xrefId);
				if (String.IsNullOrEmpty(name))
					return "";

				certB64 = GetSignCert(fields, name);

				if (String.IsNullOrEmpty(certB64))
					certB64 = GetSignCertOld(fields, name);
				//兼容老版本

			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
			}
			finally
			{
				if (null != reader)
					reader.Close();
			}

			return certB64;
		}

		/// <summary>
		/// 判断PDF文件的指定xrefId处是否是一个章。
		/// </summary>
		/// <param name="filePath">PDF文件路径</param>
		/// <param name="xrefId">章索引id（全局索引id，一般从GetSignatureInfo中获得）</param>
		/// <returns>
		/// 用于判断PDF文件的指定xrefId处是否是一个章
		/// 0 表示章
		/// 1 加载PDF文件失败
		/// 2 指定的索引处并没有章
        /// -3 二维码标识且为一个空章。
		/// 4 系统错误
        /// 5 指印章
		/// </returns>
		public int IsSignature(String filePath, int xrefId)
		{
			// Classifies the field with object number xrefId: 1 when the file has no form, 2 when
			// no signed field matches, -3 for a QR code field, 5 for a fingerprint field, 4 on an
			// exception and 0 for an ordinary seal. The QR code check runs first, so a name
			// containing both suffixes gives -3.
			PdfReader reader = null;
			try
			{
				reader = new PdfReader(filePath, m_pdfPassword);
				if (null == reader || null == reader.AcroForm)
					return 1;

				String name = null;
				name = GetSignName(reader, xrefId);
				if (String.IsNullOrEmpty(name))
					return 2;
                //增加判断是否为空的代码 
                if (name.Contains("_QRCode"))
                    return -3;
                if (name.Contains("_Finger"))//指印章
                    return 5;
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
				return 4;//系统错误
			}
			finally
			{
				if (null != reader)
					reader.Close();
			}

			return 0;
		}

		/// <summary>
		/// Removes the seal at xrefId by overwriting the file with what ExtractLastRevision returns
		/// for it, and then drops the matching merge entry. Only the last signature may be removed,
		/// and certificate checks guard non-SM2 seals. Returns 1 for a missing form or revision, 2
		/// when not found, 5 when not last, 3 when a check fails, 9 on an exception and 0 on
		/// success.
		/// </summary>
		public int DeleteSignature(String filePath, int xrefId, String certB64)
		{
			PdfReader reader = null;
			try
			{
				reader = new PdfReader(filePath, m_pdfPassword);
				if (null == reader || null == reader.AcroForm)
					return 1;

				AcroFields fields = reader.AcroFields;
				List<String> namesSigned = fields.GetSignatureNames();
				List<PRAcroForm.FieldInformation> namesForm = reader.AcroForm.Fields;
				String name = null;
				name = GetSignName(reader, xrefId);
				if (String.IsNullOrEmpty(name))
					return 2;

				//只能删除最后一个章
				if (!fields.IsLastSignature(name))
					return 5;

				//证书验证
				if (!name.Contains("_SM2"))
				{
					// Without a certificate argument, a non-SM2 seal needs its signing certificate
					// in the local store unless the project flag is 6. With one, the certificate
					// serials must match.
					if (String.IsNullOrEmpty(certB64))
					{
						if (6 != m_ProjectFlag)
						{
							// VerifySignatureRSA succeeds only when the current user's personal
							// store holds the signing certificate and it can sign with it.
							if (!VerifySignatureRSA(fields, name))
								return 3;
						}
					}
					else
					{
						// The serial is read back from the seal's own signInfo XML, old format
						// included, so a seal whose XML cannot be produced makes LoadXml throw and
						// the method return 9.
						String sealInfo = GetSignInfo(fields, name, xrefId);
						if (String.IsNullOrEmpty(sealInfo))//兼容老版本
							sealInfo = GetSignInfoOld(fields, name, xrefId);
						System.Xml.XmlDocument signInfo = new System.Xml.XmlDocument();
						signInfo.XmlResolver = null;
						signInfo.LoadXml(sealInfo);
						String certsn = draberia.util.XmlUtil.GetSingleNodeText(signInfo, "/signInfo/certsn");
						draberia.sign.Signature sign = new draberia.sign.Signature();
						sign.CertB64 = certB64;
						Org.BouncyCastle.X509.X509Certificate cert = sign.GetSignCertX509();
						if (null == cert)
							return 3;//证书读取失败
						// Both sides are uppercase hex, so "0a1b" from the XML matches a
						// certificate serial rendered as "0A1B".
						String sn = BitConverter.ToString(cert.SerialNumber.ToByteArrayUnsigned(), 0).Replace("-", string.Empty).ToUpper();
						if (sn.CompareTo(certsn.ToUpper()) != 0)
						{
							//撤章验证失败 
							return 3;
						}
					}
				}

				//读取pdf当前的最后修订版本
				Stream src = fields.ExtractLastRevision(name);
				if (null == src)
					return 1;

				src.Seek(0, SeekOrigin.Begin);
				byte[] buf = new byte[src.Length];
				int n = src.Read(buf, 0, 2048);

				while (n < src.Length)
				{
					buf[n++] = Convert.ToByte(src.ReadByte());
				}
				// The reader is closed before FileMode.Create truncates the same path, otherwise
				// the file would still be open.
				reader.Close();

				FileStream tf = new FileStream(filePath, FileMode.Create, FileAccess.Write);
				tf.Write(buf, 0, buf.Length);
				tf.Flush();
				tf.Close();

				//查询合并列表中的撤销章的项目并删除该项.
				if (0 < m_mergeSignInfo.Count)
				{
					for (int i = 0; i < m_mergeSignInfo.Count; i++)
					{
						draberia.sign.Signature signature = m_mergeSignInfo[i];
						// Only the first merge entry with this field name is removed.
						if (signature.FieldName == name.ToString())
						{
							//找到项并删除
							m_mergeSignInfo.RemoveAt(i);
							break;
						}
					}
				}

			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
				return 9;
			}
			finally
			{
				if (null != reader)
					reader.Close();
			}
			return 0;
		}

		/// <summary>
		/// Checks that the signing certificate of the named signature is in the current user's
		/// personal store by comparing parsed certificates, and then signs a fixed test string with
		/// it. Success shows the private key is usable; the produced signature itself is not
		/// compared with anything. Returns false when the certificate is missing or signing fails.
		/// </summary>
		private bool VerifySignatureRSA(AcroFields af, String name)
		{
			try
			{
				Org.BouncyCastle.X509.X509CertificateParser cp = new Org.BouncyCastle.X509.X509CertificateParser();
				System.Security.Cryptography.X509Certificates.X509Certificate2 certFinder = null;

				//获取PDF中的签名证书
				PdfPKCS7 pk = af.VerifySignature(name);
				Org.BouncyCastle.X509.X509Certificate cert = pk.SigningCertificate;
				//遍历本地证书库
				System.Security.Cryptography.X509Certificates.X509Store stores1 = new System.Security.Cryptography.X509Certificates.X509Store(System.Security.Cryptography.X509Certificates.StoreName.My,
					System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);
				stores1.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadOnly);
				foreach (System.Security.Cryptography.X509Certificates.X509Certificate2 c in stores1.Certificates)
				{
					Org.BouncyCastle.X509.X509Certificate c1 = cp.ReadCertificate(c.RawData);
					if (c1.Equals(cert))
					{
						certFinder = c;
						break;
					}
				}
				stores1.Close();

				if (null == certFinder)
				{
					return false;
				}

				byte[] data = Encoding.Default.GetBytes("123456");
				//构造要签名的数据(待签名的数据)
				System.Security.Cryptography.Pkcs.ContentInfo contentInfo = new System.Security.Cryptography.Pkcs.ContentInfo(data);
				//构造签名对象
				System.Security.Cryptography.Pkcs.SignedCms signedCms = new System.Security.Cryptography.Pkcs.SignedCms(contentInfo, false);
				//构造代签人信息
				System.Security.Cryptography.Pkcs.CmsSigner cmsSigner = new System.Security.Cryptography.Pkcs.CmsSigner(certFinder);
				cmsSigner.IncludeOption = System.Security.Cryptography.X509Certificates.X509IncludeOption.EndCertOnly;//只包含签名人证书
				//签名
				signedCms.ComputeSignature(cmsSigner, false);
				byte[] v = signedCms.Encode(); //获取签名后的数据
				if (null == v)
					return false;
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Builds a unique name in the system temp folder from a fixed prefix, the static counter
		/// and the tick count, with no extension and without creating the file; counter 5 at tick
		/// 123456 gives "CreateSignature.tmp5123456".
		/// </summary>
		private String getCreateSignatureTmpFile()
		{
			m_tmp++;
            string tmpFile = Path.GetTempPath() + "CreateSignature.tmp" + m_tmp + System.Environment.TickCount;
			return tmpFile;
		}

		/// <summary>
		/// 检查是否已添加二维码
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public bool IsQRCode(String filePath)
		{
			// True as soon as any form field name contains "_QRCode"; false when there is none,
			// when the file has no form and on any error.
			if (String.IsNullOrEmpty(filePath))
				return false;

			PdfReader reader = null;
			StringBuilder ret = new StringBuilder();
			try
			{
				reader = new PdfReader(filePath, m_pdfPassword);
				if (null == reader || null == reader.AcroForm)
					return false;

				AcroFields fields = reader.AcroFields;
				List<String> namesSigned = fields.GetSignatureNames();
				List<PRAcroForm.FieldInformation> namesForm = reader.AcroForm.Fields;
				PRAcroForm.FieldInformation fi = null;
				String name = null;
				int number = 0;
				ret.Append("<signatures>");

				m_totalProgress = namesForm.Count;

				for (int i = 0; i < namesForm.Count; i++)
				{
					m_currentProgress = i + 1;
					fi = namesForm[i];
					number = fi.Ref.Number;
					name = fi.Name;

					if (name.Contains("_QRCode"))
					{
						return true;
					}
				}
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
			}
			finally
			{
				if (null != reader)
					reader.Close();
			}

			return false;
		}

		/// <summary>
		/// 在pdf文件添加二维码
		/// </summary>
		/// <param name="filePath"></param>
		/// <param name="text"></param>
		/// <param name="page"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public string AddQRCode(String filePath, String text, int page, float x, float y, int xrefId)
		{
			// Adds a signature field that displays a QR code of text on the given page and returns
			// the whole resulting PDF as Base64 without changing filePath; null on failure. The
			// field carries placeholder Contents instead of a real signature.
			PdfReader reader = null;
			PdfStamper stamp = null;
			PdfSignatureAppearance sap = null;
			MemoryStream content = null;
			String name = null;
			String retB64 = null;
			try
			{
				reader = new PdfReader(filePath, m_pdfPassword);
				AcroFields fields = reader.AcroFields;
				List<String> namesSigned = fields.GetSignatureNames();
				if (null == reader)
					return "";

				//当已传入了签章属性时,不必重新获取名称
				if (0 < xrefId)
				{
					// With a positive xrefId the QR field is named after that seal, so it reads as
					// "<seal>_QRCode".
					name = GetSignName(reader, xrefId);
				}

				System.Drawing.Bitmap map = CreateQRCodeImage(text, 3);

				// x and y are treated as the centre of the code. A 99 px code at (300, 400) gives
				// x 251 and y 449, because 99 / 2 is 49 in integer division, and the rectangle
				// runs from (251, 350) to (350, 449).
				x = x - map.Width / 2;
				y = y + map.Width / 2;
				Rectangle rectangle = new Rectangle(x, y - map.Width, x + map.Width, y);

				content = new MemoryStream();
				stamp = PdfStamper.CreateSignature(reader, content, '\0', getCreateSignatureTmpFile()
                    , true); //应设为True 强制完整的pdf版本
				sap = stamp.SignatureAppearance;

				String qrcodeName = null;
				if (!String.IsNullOrEmpty(name))
				{
					qrcodeName = name + "_QRCode";
				}
				else
				{
					qrcodeName = sap.FieldName + "_QRCode";
				}

				//防止重名
				int tmp = 1;
				// Names are made unique by appending the counter to the growing name: if
				// "S1_QRCode" is taken it becomes "S1_QRCode1", and if that is taken too,
				// "S1_QRCode12".
				while (namesSigned.Contains(qrcodeName))
				{
					qrcodeName += tmp;
					tmp++;
				}

				sap.SetVisibleSignature(rectangle, page, qrcodeName);

				sap.SignatureGraphic = Image.GetInstance(map, System.Drawing.Imaging.ImageFormat.Jpeg);
				sap.SignatureGraphic.SetAbsolutePosition(rectangle.Left, rectangle.Bottom);
				sap.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.GRAPHIC_AND_DESCRIPTION;

				sap.Acro6Layers = true;
				sap.Layer2Text = "";


				// The field needs a signature dictionary and a reserved gap to be closed like a
				// signature, sized the same as real signatures.
				PdfSignature dic = new PdfSignature(PdfName.ADOBE_PPKMS, PdfName.ADBE_PKCS7_SHA1);
				sap.CryptoDictionary = dic;
				Dictionary<PdfName, int> exc = new Dictionary<PdfName, int>();
				exc.Add(PdfName.CONTENTS, SIGN_RANGE_SIZE * 2 + 2);
				sap.PreClose(exc);

				PdfDictionary dic2 = new PdfDictionary();
				// Fixed placeholder bytes are written as hex Contents so that Close can complete
				// the field; no signature is computed over the byte range.
				dic2.Put(PdfName.CONTENTS, new PdfString("123456").SetHexWriting(true));
				sap.Close(dic2);

				byte[] outc = new Byte[content.Length];
				content.Seek(0, SeekOrigin.Begin);
				// Same two-step copy as elsewhere: up to 2048 bytes first, then one byte at a time
				// until the full length is read.
				int n = content.Read(outc, 0, 2048);
				while (n < content.Length)
				{
					outc[n++] = Convert.ToByte(content.ReadByte());
				}
				retB64 = Convert.ToBase64String(outc);
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
			}
			finally
			{
				if (null != reader)
					reader.Close();
			}

			return retB64;
		}

		/// <summary>
		/// Variant of AddQRCode with module scale fZoom, opacity alpha (0 keeps the image as it is)
		/// and rotation in degrees. Unlike AddQRCode, x and y give the lower-left corner, and the
		/// square box grows to hold the rotated code.
		/// </summary>
		public string AddQRCodeSG(String filePath, String text, int page, float x, float y, int xrefId, float alpha, float fZoom, int rotate)
		{
			PdfReader reader = null;
			PdfStamper stamp = null;
			PdfSignatureAppearance sap = null;
			MemoryStream content = null;
			String name = null;
			String retB64 = null;
			try
			{
				reader = new PdfReader(filePath, m_pdfPassword);
				AcroFields fields = reader.AcroFields;
				List<String> namesSigned = fields.GetSignatureNames();
				if (null == reader)
					return "";

				//当已传入了签章属性时,不必重新获取名称
				if (0 < xrefId)
				{
					name = GetSignName(reader, xrefId);
				}

				System.Drawing.Bitmap map = CreateQRCodeImage(text, fZoom);
				//图片透明度处理
				if (0 != alpha)
				{
					// Opacity runs only for a nonzero alpha; the helper returns a new image of the
					// same size.
					draberia.seal.SES_ESPictrueInfo es = new draberia.seal.SES_ESPictrueInfo();
					//第一个入参为需处理的图片对象，第二三个入参为处理后图片对象的高与宽，最后一个入参为透明度的比例（0为完全透明，1为不透明）
					map = es.opacityImgalpha(map, map.Width, map.Height, 0,0, alpha);
				}

				//因为Bitmap带的水印问题，将第一个像素的RGB值设为略不同于原灰度值
				System.Drawing.Color firstpix = map.GetPixel(0, 0);
				// A grey first pixel gets its blue value lowered by one, or becomes (0, 0, 1) when
				// black; white (255, 255, 255) becomes (255, 255, 254), so that pixel is no longer
				// exactly grey.
				if ((firstpix.R == firstpix.G) && (firstpix.R == firstpix.B))
				{
					if (firstpix.B == 0)
					{
						map.SetPixel(0, 0, System.Drawing.Color.FromArgb(0, 0, 1));
					}
					else
					{
						map.SetPixel(0, 0, System.Drawing.Color.FromArgb((int)firstpix.R, (int)firstpix.G, firstpix.B - 1));
					}
				}

				Image imgInstance = Image.GetInstance(map, System.Drawing.Imaging.ImageFormat.Png);

				Single dw = map.Width;

				if (0 != rotate)
				{
					double xinAngle = Math.Abs(rotate) * Math.PI / 180.0;
					double yinAngle = Math.Abs(rotate) * Math.PI / 180.0;

					double idxsin = Math.Sin(xinAngle);
					double itmpcos = Math.Cos(yinAngle);

					// A side w rotated by θ needs w × (|sin θ| + |cos θ|): a 100 px code at 30°
					// needs 50 + 86.6 = 136.6, and the cast below truncates it to 136.
					dw = (Single)(Math.Abs(idxsin) * map.Width) + (Single)(Math.Abs(itmpcos) * map.Width);
				}
				Rectangle rectangle = new Rectangle(x, y, x + (int)dw,  y + (int)dw);

				content = new MemoryStream();
				stamp = PdfStamper.CreateSignature(reader, content, '\0',
					getCreateSignatureTmpFile(), true);
					//应设为True 强制完整的pdf版本
				sap = stamp.SignatureAppearance;

				String qrcodeName = null;
				if (!String.IsNullOrEmpty(name))
				{
					qrcodeName = name + "_QRCode";
				}
				else
				{
					qrcodeName = sap.FieldName + "_QRCode";
				}

				//防止重名
				int tmp = 1;
				while (namesSigned.Contains(qrcodeName))
				{
					qrcodeName += tmp;
					tmp++;
				}

				sap.SetVisibleSignature(rectangle, page, qrcodeName);

				sap.SignatureGraphic = imgInstance;
				// The rotation is applied to the graphic, while the field rectangle stays
				// axis-aligned.
				sap.SignatureGraphic.RotationDegrees = rotate;
				sap.SignatureGraphic.SetAbsolutePosition(rectangle.Left, rectangle.Bottom);
				sap.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.GRAPHIC_AND_DESCRIPTION;

				sap.Acro6Layers = true;
				sap.Layer2Text = "";


				PdfSignature dic = new PdfSignature(PdfName.ADOBE_PPKMS, PdfName.ADBE_PKCS7_SHA1);
				sap.CryptoDictionary = dic;
				Dictionary<PdfName, int> exc = new Dictionary<PdfName, int>();
				exc.Add(PdfName.CONTENTS, SIGN_RANGE_SIZE * 2 + 2);
				sap.PreClose(exc);

				PdfDictionary dic2 = new PdfDictionary();
				dic2.Put(PdfName.CONTENTS, new PdfString("123456").SetHexWriting(true));
				sap.Close(dic2);

				byte[] outc = new Byte[content.Length];
				content.Seek(0, SeekOrigin.Begin);
				int n = content.Read(outc, 0, 2048);
				while (n < content.Length)
				{
					outc[n++] = Convert.ToByte(content.ReadByte());
				}
				retB64 = Convert.ToBase64String(outc);
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
			}
			finally
			{
				if (null != reader)
					reader.Close();
			}

			return retB64;
		}

		/// <summary>
		/// Encodes text in byte mode with error correction level M; the float scale is truncated,
		/// so 2.7 gives modules 2 pixels wide.
		/// </summary>
		private System.Drawing.Bitmap CreateQRCodeImage(String text, float zoomIn = 3)
		{
			System.Drawing.Bitmap map = null;
			ThoughtWorks.QRCode.Codec.QRCodeEncoder encoder = new ThoughtWorks.QRCode.Codec.QRCodeEncoder();
			encoder.QRCodeEncodeMode = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ENCODE_MODE.BYTE;
			encoder.QRCodeScale = (int)zoomIn;
			encoder.QRCodeVersion = 0;
			encoder.QRCodeErrorCorrect = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ERROR_CORRECTION.M;

			map = encoder.Encode(text);
			return map;
		}

		/// <summary>
		/// 获取签章文件的章名
		/// </summary>
		/// <param name="pdfReader"></param>
		/// <param name="xrefId"></param>
		/// <returns></returns>
		private String GetSignName(PdfReader pdfReader, int xrefId)
		{
			// Returns the name of the signed field whose object number equals xrefId, or "" when
			// the object number matches no field or that field is not signed. Only the first field
			// with that number is checked. A "_QF_" child maps to its parent: "A_SM2x_QF_2"
			// becomes "A_SM2x" and then "A_SM2", because the name is cut right after "_SM2".
			String sigName = "";
			AcroFields afds = pdfReader.AcroFields;
			if (null == afds)
				return "";

			List<String> namesSigned = afds.GetSignatureNames();
			List<PRAcroForm.FieldInformation> namesForm = pdfReader.AcroForm.Fields;
			PRAcroForm.FieldInformation fi = null;
			int number = 0;
			String name = null;

			for (int i = 0; i < namesForm.Count; i++)
			{
				fi = namesForm[i];
				number = fi.Ref.Number;
				name = fi.Name;

				//不存在签章块时
				if (number != xrefId)
					continue;

				//骑缝子章时，去掉子章后缀，和主章使用相同名字
				if (name.Contains("_QF_"))
				{
					int indexQf = name.IndexOf("_QF_");
					name = name.Substring(0, indexQf);
					indexQf = name.IndexOf("_SM2");
					if (indexQf != -1)
					{
						name = name.Substring(0, indexQf + 4);
					}
				}


				if (namesSigned.Contains(name))
					sigName = name;

				break;
			}
			return sigName;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="srcFilePath"></param>
		/// <param name="dstFilePath"></param>
		/// <returns></returns>
		public int ConvertWordToPdf(String srcFilePath, String dstFilePath)
		{
			// Exceptions that escape the conversion, such as failure to start Word automation,
			// become 2; errors inside the conversion return 1 or 2 as described there.
			int ret = 0;
			try
			{
				ret = ConvertWordToPdfByPlugin(srcFilePath, dstFilePath);
			}
			catch (System.Exception e)
			{
				ret = 2; // 依赖WORD环境不支持
				draberia.util.belneRel.logWrite(e.Message);
			}
			return ret;
		}

		public int ConvertWordToPdfByPlugin(String sourceFilePath, String destFilePath)
		{
			int ret = 0;
			object oMissing = System.Type.Missing;

			// Created outside the try block, so a machine without Word throws straight to
			// ConvertWordToPdf and gets 2.
			Microsoft.Office.Interop.Word.ApplicationClass wordApplication = new Microsoft.Office.Interop.Word.ApplicationClass();
			Microsoft.Office.Interop.Word.Document doc = null;
			try
			{
				//word文件的路径  
				object path = sourceFilePath;

				Microsoft.Office.Interop.Word.WdExportFormat wdExportFormat =
					Microsoft.Office.Interop.Word.WdExportFormat.wdExportFormatPDF;
				doc = wordApplication.Documents.Open(ref path, ref oMissing, ref oMissing, ref oMissing, ref oMissing
					, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing
					, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing);

				if (null != doc)
				{
					Microsoft.Office.Interop.Word.WdExportOptimizeFor exportOptimizeFor =
						Microsoft.Office.Interop.Word.WdExportOptimizeFor.wdExportOptimizeForPrint;
					Microsoft.Office.Interop.Word.WdExportRange exportRange =
						Microsoft.Office.Interop.Word.WdExportRange.wdExportAllDocument;
					Microsoft.Office.Interop.Word.WdExportItem exportItem =
						Microsoft.Office.Interop.Word.WdExportItem.wdExportDocumentContent;
					Microsoft.Office.Interop.Word.WdExportCreateBookmarks exportCreateBookmarks =
						Microsoft.Office.Interop.Word.WdExportCreateBookmarks.wdExportCreateWordBookmarks;

					// Setting 1 before the export means the catch block's increment yields 2 for a
					// failed export, while a failed open yields 1; a null document returns 0
					// without exporting.
					ret = 1;
					//use the method in word  
					doc.ExportAsFixedFormat(destFilePath, wdExportFormat, false,
						exportOptimizeFor, exportRange, 0, 0, exportItem,
						true, true, exportCreateBookmarks, true, true, false, ref oMissing);
					ret = 0;
				}
			}
			catch (System.Exception e)
			{
				ret++;
				draberia.util.belneRel.logWrite(e.Message);
			}
			finally
			{
				//close  
				if (null != doc)
				{
					((Microsoft.Office.Interop.Word._Document)doc).Close(ref oMissing, ref oMissing, ref oMissing);
					doc = null;
				}
				if (null != wordApplication)
				{
					// Word is quit even on failure, so no automation instance is left running.
					wordApplication.Quit(ref oMissing, ref oMissing, ref oMissing);
					wordApplication = null;
				}
			}

			return ret;
		}

		/// <summary>
		/// 缩略图方法
		/// </summary>
		/// <param name="originalImage"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <param name="mode"></param>
		/// <returns></returns>
		System.Drawing.Image MakeThumbnail(System.Drawing.Image originalImage, int width, int height, string mode)
		{
			// Resizes into a new bitmap. "HW" stretches to width × height; "W" keeps the ratio
			// from the width, so 400 × 300 to width 200 gives height 150; "H" keeps it from the
			// height; "Cut" crops the centre, so 400 × 300 into 100 × 100 takes a 300 × 300 area
			// starting at x = 50. Other modes behave like "HW".
			int newWidth = width;
			int newHeight = height;
			int x = 0;
			int y = 0;
			int ow = originalImage.Width;
			int oh = originalImage.Height;
			switch (mode)
			{
				case "HW":      //指定高宽缩放（可能变形）    
					break;
				case "W":       //指定宽，高按比例    
					newHeight = originalImage.Height * width / originalImage.Width;
					break;
				case "H":        //指定高，宽按比例    
					newWidth = originalImage.Width * height / originalImage.Height;
					break;
				case "Cut":        //指定高宽裁减（不变形）    
					if ((double)originalImage.Width / (double)originalImage.Height > (double)newWidth / (double)newHeight)
					{
						oh = originalImage.Height;
						ow = originalImage.Height * newWidth / newHeight;
						y = 0;
						x = (originalImage.Width - ow) / 2;
					}
					else
					{
						ow = originalImage.Width;
						oh = originalImage.Width * height / newWidth;
						x = 0;
						y = (originalImage.Height - oh) / 2;
					}
					break;
				default:
					break;
			}

			//新建一个bmp图片    
			System.Drawing.Image bitmap = new System.Drawing.Bitmap(newWidth, newHeight);
			//新建一个画板    
			System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap);
			//设置高质量插值法    
			g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
			//设置高质量,低速度呈现平滑程度    
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			//清空画布并以透明背景色填充    
			g.Clear(System.Drawing.Color.Transparent);
			//在指定位置并且按指定大小绘制原图片的指定部分    
			g.DrawImage(originalImage, new System.Drawing.Rectangle(0, 0, newWidth, newHeight),
				new System.Drawing.Rectangle(x, y, ow, oh),
				System.Drawing.GraphicsUnit.Pixel);
			// The caller owns the returned bitmap.
			g.Dispose();
			return bitmap;
		}

		/// <summary>
		/// tif转pdf
		/// </summary>
		/// <param name="sourceFilePath"></param>
		/// <param name="destFilePath"></param>
		/// <returns></returns>
		public int ConvertTifToPdf(String sourceFilePath, String destFilePath)
		{
			// Writes each frame of a multi-frame image such as a TIFF into one PDF. The page size
			// and 10-point margins come from the first frame, and each frame is then added with
			// Document.Add without an explicit NewPage call. Returns 1 on any error; the document
			// and writer are closed afterwards in either case.
			int result = 0;
			/// 生成的Document对象用于添加页面  

			string fileExtn = sourceFilePath;
			Document document = null;
			/// 创建PDFWriter类实例，用于将Document转换为pdf文件  
			PdfWriter writer = null;

			System.Drawing.Image myimage = null;
			try
			{
				/// 加载图片到Image对象中  
				System.Drawing.Image image = System.Drawing.Image.FromFile(fileExtn);

				/// 获取图像中的页数  
				System.Guid objGuid = image.FrameDimensionsList[0];
				System.Drawing.Imaging.FrameDimension objDimension = new System.Drawing.Imaging.FrameDimension(objGuid);
				// Frames are counted along the first frame dimension the image reports, which for
				// TIFF files is the page dimension.
				int frameNum = image.GetFrameCount(objDimension);
				/// 循环读取页内容  
				for (int i = 0; i < frameNum; i++)
				{
					/// 选择页  
					image.SelectActiveFrame(objDimension, i);
					/// 根据页创建Image对象  
					myimage = MakeThumbnail(image, image.Width, image.Height, "HW");
					// Each frame is copied into a new bitmap at its own size, because the shared
					// image object switches frames in place.
					if (null == myimage)
						return 1;
					/// 设置页面大小 
					if (null == document)
					{
						// The page is the image plus 10 points on each side: an 800 × 600 frame
						// gives an 820 × 620 page.
						float funit = 10;
						DrabeRiaSharp.text.Image myimg = DrabeRiaSharp.text.Image.GetInstance(myimage, System.Drawing.Imaging.ImageFormat.Png);
						document
							= new Document(new Rectangle(myimg.Width + 2 * funit, myimg.Height + 2 * funit), funit, funit, funit, funit);
						writer
							= PdfWriter.GetInstance(document, new FileStream(destFilePath,
							FileMode.Create, FileAccess.Write));
						document.Open();
					}

					DrabeRiaSharp.text.Image img = DrabeRiaSharp.text.Image.GetInstance(myimage, System.Drawing.Imaging.ImageFormat.Png);
					document.Add(img);
				}

			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
				result = 1;
			}
			// Closing happens after the catch block, so a partly converted file is still closed
			// and written.
			if (null != document && document.IsOpen())
			{
				document.Close();
			}
			if (null != writer)
			{
				writer.Close();
			}
            return result;
		}

        /// <summary>
        /// Single-image version: one page sized to the image plus 10-point margins. Returns 1 on
        /// any error; the document and writer are closed in finally.
        /// </summary>
        public int ConvertPicToPdf(String sourceFilePath, String destFilePath)
        {
            int result = 0;
            /// 生成的Document对象用于添加页面  
            String fileExtn = sourceFilePath;
            Document document = null;
            /// 创建PDFWriter类实例，用于将Document转换为pdf文件  
            PdfWriter writer = null;
            try
            {
                float funit = 10;
                DrabeRiaSharp.text.Image myimg = DrabeRiaSharp.text.Image.GetInstance(sourceFilePath);
                document
                    = new Document(new Rectangle(myimg.Width + 2 * funit, myimg.Height + 2 * funit), funit, funit, funit, funit);
                writer
                    = PdfWriter.GetInstance(document, new FileStream(destFilePath,
                    FileMode.Create, FileAccess.Write));
                document.Open();
                document.NewPage();
                document.Add(myimg);
            }
            catch (System.Exception e)
            {
                draberia.util.belneRel.logWrite(e.Message);
                result = 1;
            }
            finally
            {
                if (null != document && document.IsOpen())//file occupy bug when convert
                {
                    document.Close();
                }
                if (null != writer)
                {
                    writer.Close();
                }
            }


            return result;
        }

		/// <summary>
		/// Converts through the COM program registered as "Wps.Application", using late binding:
		/// make it visible, open the source with a 15-slot argument array (path in slot 0, true in
		/// slot 11) and call ExportPdf with the destination. Afterwards every process named "wps"
		/// whose main window title contains the source file name is ended, also after a failure.
		/// Returns 1 when any call fails.
		/// </summary>
		public int ConvertWPSToPdf(String sourceFilePath, String destFilePath)
		{
			int ret = 0;
			object docApp;
			try
			{
				object[] args = new object[1];
				String progID = "Wps.Application";
				System.Type type = System.Type.GetTypeFromProgID(progID);
				docApp = System.Activator.CreateInstance(type);

				args[0] = true;
				type.InvokeMember("Visible", System.Reflection.BindingFlags.SetProperty, null, docApp, args);

				object docs = type.InvokeMember("Documents", System.Reflection.BindingFlags.GetProperty, null, docApp, null);

				args = new object[15];
				args[0] = sourceFilePath;
				args[11] = true;

				object doc = type.InvokeMember("Open", System.Reflection.BindingFlags.InvokeMethod, null, docs, args);

				args = new object[3];
				args[0] = destFilePath;

				type.InvokeMember("ExportPdf",
					System.Reflection.BindingFlags.InvokeMethod, null, doc, args);
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
				ret = 1;
			}
			System.Diagnostics.Process[] pro = System.Diagnostics.Process.GetProcesses();//获取已开启的所有进程 
			foreach (Process p in pro)
			{
				if (p.ProcessName == "wps")
				{
					String mainWindowTitle = p.MainWindowTitle;
					// The file name is the part after the last backslash. Without a backslash it
					// stays "", and since every title contains the empty string, all processes
					// named wps are ended.
					int nQuit = sourceFilePath.LastIndexOf("\\");
					String szFileName = "";
					if (0 < nQuit)
					{
						szFileName = sourceFilePath.Substring(nQuit + 1, sourceFilePath.Length - nQuit - 1);
					}
					if (mainWindowTitle.Contains(szFileName))//如果进程名称中存在我要关闭的程序，则关掉该进程 
					{
						p.Kill();
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Hashes the prepared byte range with the seal's signature algorithm and keeps the digest
		/// in hash. For RSA it returns that digest as Base64; for SM2 it builds a PKCS#7 around the
		/// seal certificate and returns the authenticated attribute bytes, which the caller signs
		/// instead. Requires CreateSignStamper; errors return "".
		/// </summary>
		public String GetFileContentHash()
		{
			string fileb64 = "";
			try
			{
				string hashAlg = m_signInfo.signatureAlgorithm;

				// SM2 seals always hash with the SM3 and SM2 algorithm name, whatever
				// signatureAlgorithm holds.
				if (m_signInfo.IsSM2)
				{
					hashAlg = "SGD_SM3_SM2";
				}
                System.IO.Stream fos = m_signatureAppearance.GetRangeStream();
                fos.Seek(0, SeekOrigin.Begin);
                hash = m_signInfo.ComputeHash(fos, hashAlg);
	
				if (m_signInfo.IsSM2)
				{
					//国密标准签名http://www.etsi.org/deliver/etsi_ts/102700_102799/10277801/01.01.01_60/ts_10277801v010101p.pdf
					byte[] cert = Convert.FromBase64String(m_signInfo.CertB64);
					Org.BouncyCastle.X509.X509CertificateParser cp = new Org.BouncyCastle.X509.X509CertificateParser();
					ICollection<Org.BouncyCastle.X509.X509Certificate> certChain = new Org.BouncyCastle.X509.X509Certificate[] { cp.ReadCertificate(cert) };
					string label_fix = "SM3"; //以此生成摘要
					// The builder keeps the certificate chain and the SM3 digest label;
					// AddSignDataEx reuses it to encode the final container.
					m_sgn = new PdfPKCS7(null, certChain, label_fix, false); /*指定Digest生成的算法,国密标准时不改变hashAlg*/

					// The time stored here enters the signed attributes, and AddSignDataEx passes
					// the same value, so no other GetFileContentHash call may come in between.
					m_cal = DateTime.Now;
					byte[] outc = m_sgn.getAuthenticatedAttributeBytes(hash, m_cal, ocsp, crlBytes, sigtype);
					fileb64 = Convert.ToBase64String(outc);
				}
				else
				{
					fileb64 = Convert.ToBase64String(hash);
				}
                fos.Close();
			}
			catch (System.Exception e)
			{
                draberia.util.belneRel.logWrite(e.Message);
                draberia.util.belneRel.logWrite(e.StackTrace);
				return "";
			}
			return fileb64;
        }

        /// <summary>
        /// Hashes the byte ranges of a signature already saved in a file, found by object number,
        /// with ComputeHash given an empty algorithm name. It creates a blank Signature when none
        /// is loaded and returns "" on any failure.
        /// </summary>
        public string GetFileContentHashEx(String filePath, int xrefId)
		{
			string fileb64 = "";
			try
			{
				if (m_signInfo == null)
					m_signInfo = new draberia.sign.Signature();
				//修改文档上章与明文不一致的问题。
				PdfReader reader = null;
				reader = new PdfReader(filePath, m_pdfPassword);
				if (null == reader || null == reader.AcroForm)
					return "";

				AcroFields fields = reader.AcroFields;
				String name = null;
				name = GetSignName(reader, xrefId);
				if (String.IsNullOrEmpty(name))
					return "";

				PdfDictionary v = fields.GetSignatureDictionary(name);
				PdfArray b = v.GetAsArray(PdfName.BYTERANGE);
				long[] gaps = b.AsLongArray();

				FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
				DrabeRiaSharp.text.io.RandomAccessSourceFactory fac = new DrabeRiaSharp.text.io.RandomAccessSourceFactory();
				DrabeRiaSharp.text.io.IRandomAccessSource src = fac.CreateSource(fs);
				DrabeRiaSharp.text.io.RandomAccessSourceFactory rasf = new DrabeRiaSharp.text.io.RandomAccessSourceFactory();
				Stream rg = new DrabeRiaSharp.text.io.RASInputStream(rasf.CreateRanged(rasf.CreateSource(fs), gaps));

				rg.Seek(0, SeekOrigin.Begin);

				// The local hash hides the field of the same name, so the digest kept for the SM2
				// path is left unchanged.
				byte[] hash = m_signInfo.ComputeHash(rg, "");

				fileb64 = Convert.ToBase64String(hash);
				rg.Close();
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
				draberia.util.belneRel.logWrite(e.StackTrace);
				return "";
			}
			return fileb64;
		}
        /// <summary>
        /// 配合WEBCERTCTL.OCX统一获取pdf中所有章的信息
        /// 增加过滤条件
        /// </summary>
        /// <returns>以signatures为根节点的各章信息XML字符串</returns>
        public String GetSignatureByFilter(String filePath, String page, String type)
        {
            // Filtered version of GetAllSignature. page is a page expression handed to
            // Signature.GetPageNums, where null, empty or "0" mean all pages, and type is a seal
            // type, where null, empty or "0" mean all. verifyedDic is cleared first, so cached XML
            // never crosses calls; any error returns "".
            if (String.IsNullOrEmpty(filePath))
                return "";

            PdfReader reader = null;
            StringBuilder ret = new StringBuilder();
            int[] pages = null;
            draberia.sign.Signature sign = null;

            try
            {
                reader = new PdfReader(filePath, m_pdfPassword);
                if (null == reader || null == reader.AcroForm)
                    return "";

                if (String.IsNullOrEmpty(page))
                    page = "0";

                // With "0" the page array stays null, which also disables the verifyedDic cache in
                // GetSignInfo.
                if (page.CompareTo("0") != 0)
                {
                    sign = new draberia.sign.Signature();
                    sign.PosPage = page;
                    pages = sign.GetPageNums(reader.NumberOfPages);
                }

                AcroFields fields = reader.AcroFields;
                List<String> namesSigned = fields.GetSignatureNames();
                List<PRAcroForm.FieldInformation> namesForm = reader.AcroForm.Fields;
                PRAcroForm.FieldInformation fi = null;
                String name = null;
                int number = 0;
                String oneSeal = null;
                // Cleared at the start, so results cached during an earlier call cannot leak into
                // this one.
                verifyedDic.Clear();
                ret.Append("<signatures>");


                for (int i = 0; i < namesForm.Count; i++)
                {
                    fi = namesForm[i];
                    number = fi.Ref.Number;
                    name = fi.Name;

                    //不存在签章块时
                    if (!namesSigned.Contains(name))
                    {
                        continue;
                    }
                    //存在关键字的标签属性时，不算入被签章数中
                    if (name.Contains("_QF_"))
                    {
                        continue;
                    }

                    //去掉二维码书签
                    if (name.Contains("_QRCode"))
                    {
                        continue;
                    }

                    oneSeal = GetSignInfo(fields, name, number, pages, type);
                    if (String.IsNullOrEmpty(oneSeal))//兼容老版本
                        oneSeal = GetSignInfoOld(fields, name, number, pages, type);
                    ret.Append(oneSeal);

                }
                ret.Append("</signatures>");
            }
            catch (System.Exception e)
            {
                draberia.util.belneRel.logWrite(e.Message);
                return "";
            }
            finally
            {
                if (null != reader)
                    reader.Close();
            }

            return ret.ToString();
        }

        /// <summary>
        /// 往pdf的每一页中添加水印
        /// </summary>
        /// <param name="fileName">原始文件</param>
        /// <param name="outPath">输出目录</param>
        /// <param name="imgB64">图像流</param>
        /// <param name="x">添加水印的x坐标</param>
        /// <param name="y">添加水印的y坐标</param>
        /// <returns></returns>
        public int AddWaterMark(String fileName, String outPath,String imgB64, int x, int y)
        {
            // Draws the image on the over-content of every page at (x, y), rotated 45° and with
            // opacity 0.4, and writes the result to outPath. Returns 0, or 9 on any error, in
            // which case outPath may already exist.
            PdfReader reader = null;
            PdfStamper stamp = null;
            FileStream outStream = null;
            int ret = 0;
            try
            {
                //水印资源名称前缀
                DrabeRiaSharp.text.pdf.PageResources.TranslateNameHead = "WM_TG_";

                // The resource name prefix set just before is process-wide static state in the
                // library; it covers only this stamping run and is reset to null in the finally
                // block.
                reader = new PdfReader(fileName, m_pdfPassword);
                if (null == reader)
                    return 2;

                float w = reader.GetPageSize(1).Right;
                float h = reader.GetPageSize(1).Top;

                byte[] img_b64 = Convert.FromBase64String(imgB64);
                MemoryStream memory_stream = new MemoryStream(img_b64, 0, img_b64.Length);
                System.Drawing.Image img_source = System.Drawing.Image.FromStream(memory_stream);
                System.Drawing.Image img_target = MakeThumbnail(img_source, img_source.Width, img_source.Height, "HW");
                // 添加固定的透明度
                draberia.seal.SES_ESPictrueInfo es = new draberia.seal.SES_ESPictrueInfo();
                img_target = es.opacityImgalpha(img_target, img_target.Width, img_target.Height, 0, 0, 0.4f);
                DrabeRiaSharp.text.Image img = DrabeRiaSharp.text.Image.GetInstance(img_target, System.Drawing.Imaging.ImageFormat.Png);

                if (null == img)
                    return 1;

                img.RotationDegrees = 45f;
                img.SetAbsolutePosition(x, y);

                // The output file is created only after the image has been prepared, so an invalid
                // image leaves no empty output file behind.
                outStream = new FileStream(outPath, FileMode.Create);//注意获取stream的顺序
                stamp = new PdfStamper(reader, outStream);

                for (int i = 1; i <= reader.NumberOfPages; i++)
                {
                    PdfContentByte puc = stamp.GetOverContent(i);
                    puc.AddImage(img);
                }
            }
            catch (System.Exception e)
            {
                draberia.util.belneRel.logWrite(e.Message);
                ret = 9;
            }
            finally
            {
                //恢复默认设置
                DrabeRiaSharp.text.pdf.PageResources.TranslateNameHead = null;
                // The stamper closes before the reader and the file stream, so its buffered
                // content is written while both are still open.
                if (null != stamp)
                    stamp.Close();
                if (null != reader)
                    reader.Close();
                if (null != outStream)
                    outStream.Close();
            }
            return ret;
        }

        /// <summary>
        /// 往pdf中添加水印
        /// </summary>
        /// <param name="fileName">原始文件</param>
        /// <param name="outPath">输出目录</param>
        /// <param name="imgB64">图像流</param>
        /// <param name="x">添加水印的x坐标</param>
        /// <param name="y">添加水印的y坐标</param>
        /// <param name="page">页码，值为0时为全部添加img</param>
        /// <param name="alpha">透明度，值为0时使用原图</param>
        /// <param name="rotate">旋转角度</param>
        /// <returns></returns>
        public int AddWaterMarkByPage(String fileName, String outPath, String imgB64, int x, int y, int page,float alpha,int rotate)
        {
            // Like AddWaterMark, but with a chosen page, opacity and rotation. page 0 stamps all
            // pages and 1 to the page count stamps one page; any other value returns 4 after the
            // output file has been created and is still written out unchanged by the finally
            // block. Errors return 9.
            PdfReader reader = null;
        	PdfStamper stamp = null;
            FileStream outStream=null;
            int ret=0;
        	try
            {
                //水印资源名称前缀
                DrabeRiaSharp.text.pdf.PageResources.TranslateNameHead = "WM_TG_";

                reader = new PdfReader(fileName, m_pdfPassword);
                if (null == reader)
                    return 2;

                float w = reader.GetPageSize(1).Right;
                float h = reader.GetPageSize(1).Top;

				byte[] img_b64 = Convert.FromBase64String(imgB64);
				MemoryStream memory_stream = new MemoryStream(img_b64, 0, img_b64.Length);
				System.Drawing.Image img_source = System.Drawing.Image.FromStream(memory_stream);
				System.Drawing.Image img_target = MakeThumbnail(img_source, img_source.Width, img_source.Height, "HW");
				// 添加透明度
				draberia.seal.SES_ESPictrueInfo es = new draberia.seal.SES_ESPictrueInfo();
				//第一个入参为需处理的图片对象，第二三个入参为处理后图片对象的高与宽，最后一个入参为透明度的比例（0为完全透明，1为不透明）
				img_target = es.opacityImgalpha(img_target, img_target.Width, img_target.Height, 0, 0, alpha);
                DrabeRiaSharp.text.Image img = DrabeRiaSharp.text.Image.GetInstance(img_target, System.Drawing.Imaging.ImageFormat.Png);
                // With alpha 0 the original image bytes are used instead of the processed copy, so
                // the watermark keeps its own format and opacity.
                if (0 == alpha)
                {
                    img = DrabeRiaSharp.text.Image.GetInstance(img_b64);
                }
                // 添加透明度结束

                if (null == img)
                    return 1;

                img.RotationDegrees = rotate;
                img.SetAbsolutePosition(x, y);

                outStream = new FileStream(outPath, FileMode.Create);//注意获取stream的顺序
                stamp = new PdfStamper(reader, outStream);              
            
                if (0 == page)
                {
                    for (int i = 1; i <= reader.NumberOfPages; i++)
                    {
                        PdfContentByte puc = stamp.GetOverContent(i);
                        puc.AddImage(img);
                    }
                }
                else if (page <= reader.NumberOfPages && 0 != page)
                {
                    PdfContentByte puc = stamp.GetOverContent(page);
                    puc.AddImage(img);
                }
                else
                { 
                    return 4;
                }

            }
            catch (System.Exception e)
            {
                draberia.util.belneRel.logWrite(e.Message);
                ret = 9;
            }
            finally
            {
                //恢复默认设置
                DrabeRiaSharp.text.pdf.PageResources.TranslateNameHead = null;
                if (null != stamp)
                    stamp.Close();
                if(null!=reader)
                    reader.Close();
                if (null != outStream)
                    outStream.Close();
            }
            return ret;
        }

        /// <summary>
        /// Ends any signing session, then writes every collected signature as merge XML to a new
        /// file in the TEMP folder and returns its path, or "" when nothing has been collected. An
        /// entry whose certificate matches an earlier entry copies that entry's MergeSignResult
        /// instead of calling SignMergeInfo again.
        /// </summary>
        public string GetMergeInfo()
        {
            //函数返回合并信息所在的临时文件名
            //文件格式如下
            //<SignaturePdf>
            //	<signature>
            //		<field>MergeField </field>	单独合并域（合并域别名）
            //		<signDate />   签去签章日期
            //		<hashAlg>SHA1WithRSAEncryption</hashAlg>签名算法
            //		<mergeInf>MergeInField,StartPage,StartPosX,StartPosY,EndPage,EndPosX,EndPosY,DigHash</mergeInf>合并域信息
            //	</signature>

            try
            {
                iTextRelease();
            }
            catch (System.Exception e)
            {
                draberia.util.belneRel.logWrite(e.Message);
            }


            if ((null == m_mergeSignInfo) || (0 >= m_mergeSignInfo.Count))
                return "";

            string mergeFileName = System.Environment.GetEnvironmentVariable("TEMP");
            // The file time of the current moment makes the name unique for each call.
            mergeFileName = mergeFileName + "\\tgpdfmerge_" + System.DateTime.Now.ToFileTime().ToString() + ".tmp";

            FileStream fsW = new FileStream(mergeFileName, FileMode.Create);
            StreamWriter fswW = new StreamWriter(fsW);
            //写文件头

            fswW.Write("<SignaturePdf>");
            //获取合并信息
            draberia.sign.Signature signature = null;

            //有重名域做另一处理。
            draberia.sign.Signature signatureCopy = null;
            for (int i = 0; i < m_mergeSignInfo.Count; i++)
            {
                signature = m_mergeSignInfo[i];

                if (i == 0)
                {
                    signature.SignMergeInfo();
                }
                else
                {
                    //重名域进行判断 ，有重名域的进行重名处理并检查mergeResult是否相同
                    Boolean duplicatesFlag = false;
                    for (int j = 0; j < i; j++)
                    {
                        signatureCopy = m_mergeSignInfo[j];
                        // With entries A (certificate 1), B (certificate 2) and C (certificate 1),
                        // A and B call SignMergeInfo while C copies A's result.
                        if (signature.CertB64.CompareTo(signatureCopy.CertB64) == 0)
                        {
                            signature.MergeSignResult = signatureCopy.MergeSignResult;
                            duplicatesFlag = true;
                            break;
                        }
                    }

                    if (!duplicatesFlag)
                    {
                        signature.SignMergeInfo();
                    }
                }

                fswW.Write(signature.GetMergeXMLString());
            }
            fswW.Write("</SignaturePdf>");
            fswW.Flush();
            fswW.Close();
            return mergeFileName;
        }


        /// <summary>
        /// 清空合并信息
        /// </summary>
        /// <returns></returns>
        public int ClearMergeInfo()
        {
            // Empties the merge list collected by AddSignDataEx; always returns 0.
            m_mergeSignInfo.Clear();
            return 0;
        }

        /// <summary>
        /// 合并pdf，对pdf重进度
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="password"></param>
        /// <param name="mergeInfo"></param>
        /// <param name="resultFilePath"></param>
        /// <returns></returns>
        public int mergePdf(String fileName, String password, String mergeInfo, String resultFilePath)
        {
            // Re-applies the signatures described in mergeInfo to fileName and writes the result
            // to resultFilePath. Each signature node is loaded as a seal; from the second node on,
            // the previous output is written to one intermediate file and reopened; then a stamper
            // is opened, PreClose reserves the gap with the seal's merge range, and
            // MergeSignResult is inserted as it is. Errors return SetReader's code,
            // LoadMergeByXML's code, CreateSignStamper's positive code, 1030 or 1035.
            int ret = 0;
            if (0 != (ret = SetReader(fileName, password)))
                return ret;

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                // Input starting with "PFN" is decoded as Base64 of UTF-8 XML; anything else is
                // parsed as plain XML.
                if (mergeInfo.StartsWith("PFN"))//base64编码的XML特殊处理
                {
                    byte[] outc = Convert.FromBase64String(mergeInfo);
                    mergeInfo = Encoding.UTF8.GetString(outc);
                }
                xmlDoc.LoadXml(mergeInfo);

                XmlNodeList signatureNodes = xmlDoc.SelectNodes("/SignaturePdf/signature");
                // One intermediate path serves all iterations, and it is deleted after the loop.
                string outFile = getCreateSignatureTmpFile();
                for (int i = 0; i < signatureNodes.Count; i++)
                {
                    m_signInfo = new draberia.sign.Signature();
                    m_signInfo.SetProjectFlag(m_ProjectFlag);

                    ret = m_signInfo.LoadMergeByXML((XmlElement)signatureNodes[i]);
                    if (0 != ret)
                        break;

                    // Before each later signature, the output of the previous one is written to
                    // the intermediate file and loaded as the new reader, so signatures stack on
                    // one another.
                    if ((i > 0) && !MakeOutputFileAndLoad2Reader(outFile))
                    {
                        ret = 1035;
                        break;
                    }

                    if (m_stamp != null)
                    {
                        m_stamp.Close();
                        m_stamp.Dispose();
                    }
                    StreamOutputRelease();

                    m_streamOutput = CreateBufferedStream();
                    m_stamp = PdfStamper.CreateSignature(m_reader, m_streamOutput, '\0',
                        getCreateSignatureTmpFile(), true);//强制输出完整版本
                    m_signatureAppearance = m_stamp.SignatureAppearance;

                    if ((ret = m_signInfo.CreateSignStamper(m_signatureAppearance, m_stamp)) > 0)
                        return ret;

                    Dictionary<PdfName, int> exc = new Dictionary<PdfName, int>();
                    exc.Add(PdfName.CONTENTS, SIGN_RANGE_SIZE * 2 + 2);
                    // This PreClose overload receives the merge flag and the seal's merge range in
                    // addition to the reserved Contents size.
                    m_signatureAppearance.PreClose(exc, true, m_signInfo.MergeRange);

                    // Merge mode inserts the stored result unchanged and does not add the seal to
                    // m_mergeSignInfo again.
                    if (0 != (ret = AddSignDataEx(m_signInfo.MergeSignResult, m_signInfo.MergeHashB64, true)))
                        break;
                }


                if (0 == ret)
                {
                    ret = SetOutputToPdf(resultFilePath);
                }
                // The intermediate file is deleted after the final write; when a stamper step
                // returns a code early, this line is not reached.
                File.Delete(outFile);//销毁中间文件
            }
            catch (System.Exception e)
            {
                m_stamp = null;
                draberia.util.belneRel.logWrite(e.Message);
                ret = 1035;
            }

            return ret;
        }

        /// <summary>
        /// 该函数为兼容IOS的版本，同样的合并PDF文件。
        /// 较原始的插入方式，不解析合并信息，仅仅是将两个文件合并成一个新的文件。
        /// 返回0成功
        /// </summary>
        /// <param name="srcFile1"></param>
        /// <param name="srcFile2"></param>
        /// <param name="dstFile"></param>
        /// <returns></returns>
		public int MergePdfFile(String srcFile1, String srcFile2, String dstFile)
        {
            // Concatenates every page of srcFile1 and then of srcFile2 into dstFile with PdfCopy;
            // a null or empty path is skipped. Returns 1036 on any failure.
            PdfReader reader = null;
			FileStream fs = new FileStream(dstFile, FileMode.Create, FileAccess.Write);
            
            Document document = new Document(PageSize.A4);
            PdfCopy writer = new PdfCopy(document, fs);
            document.Open();
            PdfCopy.PageStamp stamp = null;
			PdfImportedPage page = null;

			try
			{
				List<String> srcList = new List<String>();
				srcList.Add(srcFile1);
				srcList.Add(srcFile2);
				foreach (String src in srcList)
				{
					if (String.IsNullOrEmpty(src))
						continue;

					reader = new PdfReader(src, m_pdfPassword);
					for (int i = 1; i <= reader.NumberOfPages; i++)
					{
						page = writer.GetImportedPage(reader, i);
						// AlterContents is called on each page stamp before the page is added.
						stamp = writer.CreatePageStamp(page);
						stamp.AlterContents();
						writer.AddPage(page);
					}
				}

			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
				return 1036;
			}
			finally
			{
				if (document.IsOpen())
					document.Close();
				if (null != reader)
					reader.Close();


				if (null != fs)
					fs.Close();
			}
            return 0;
        }

        /// <summary>
        /// Adds a timestamp to a Base64 CMS signature: takes the first signer, requests a token
        /// from tsURL for the SHA-1 digest of that signer's signature value, replaces the signer's
        /// unsigned attributes with the token attribute and returns the re-encoded CMS as Base64.
        /// Empty input or any failure yields "".
        /// </summary>
        public string AddTimestamp(String signRes, String tsURL)
        {
            String stampedSignRes = "";
            if (String.IsNullOrEmpty(signRes) || (String.IsNullOrEmpty(tsURL)))
                return stampedSignRes;

            try
            {
                byte[] p7 = Convert.FromBase64String(signRes);
                Org.BouncyCastle.Cms.CmsSignedData s = new Org.BouncyCastle.Cms.CmsSignedData(p7);
                Org.BouncyCastle.Cms.SignerInformationStore st = s.GetSignerInfos();
                byte[] signature = null;

                Org.BouncyCastle.Cms.SignerInformation data = null;
                foreach (Org.BouncyCastle.Cms.SignerInformation signer in st.GetSigners())
                {
                    data = signer;
                    // Only the first signer is used, and the rebuilt signer store holds only it,
                    // so any other signers are dropped from the result.
                    break; //因为只签名了一个人，默认也只有一个签名结果
                }
                signature = data.GetSignature();
                Org.BouncyCastle.Asn1.Asn1EncodableVector v1 = GetTimestamp(signature, tsURL);
                
                if (null == v1)
                {
                    return "";
                }
                Org.BouncyCastle.Asn1.Cms.AttributeTable ust = new Org.BouncyCastle.Asn1.Cms.AttributeTable(v1);
                // ReplaceUnsignedAttributes swaps the whole unsigned attribute table, so any
                // unsigned attributes already present are lost.
                data = Org.BouncyCastle.Cms.SignerInformation.ReplaceUnsignedAttributes(data, ust);
                
                List<Org.BouncyCastle.Cms.SignerInformation> signers =new List<Org.BouncyCastle.Cms.SignerInformation>();
                signers.Add(data);
                
                s = Org.BouncyCastle.Cms.CmsSignedData.ReplaceSigners(s,new Org.BouncyCastle.Cms.SignerInformationStore(signers));

                byte[] stampedP7 = s.GetEncoded();
                stampedSignRes = Convert.ToBase64String(stampedP7);
            }
            catch (System.Exception e)
            {
                draberia.util.belneRel.logWrite(e.Message);
                return "";
            }

            return stampedSignRes;
        }

        /// <summary>
        /// Fetches a timestamp token for the SHA-1 digest of signature and wraps it as one
        /// attribute, a sequence of the attribute identifier and a set holding the token, inside a
        /// vector suitable for an AttributeTable. Returns null on any failure.
        /// </summary>
        private Org.BouncyCastle.Asn1.Asn1EncodableVector GetTimestamp(byte[] signature, String timestampUrl)
        {

            try
            {

                System.Security.Cryptography.HashAlgorithm sha = new System.Security.Cryptography.SHA1CryptoServiceProvider();
                sha.TransformBlock(signature, 0, signature.Length, signature, 0);
                // The final empty block completes the digest, so sha.Hash holds the 20-byte SHA-1
                // of the whole signature value.
                sha.TransformFinalBlock(signature, 0, 0);
                byte[] hash = sha.Hash;

                ITSAClient tsa = new TSAClientBouncyCastle(timestampUrl, null, null);
                
                String tspOid = "1.2.840.113549.1.9.16.2.14";
                Org.BouncyCastle.Asn1.Asn1InputStream tempstream = new Org.BouncyCastle.Asn1.Asn1InputStream(new MemoryStream(tsa.GetTimeStampToken(hash)));
                Org.BouncyCastle.Asn1.Asn1EncodableVector unsignedAttributes = new Org.BouncyCastle.Asn1.Asn1EncodableVector();
                Org.BouncyCastle.Asn1.Asn1EncodableVector v = new Org.BouncyCastle.Asn1.Asn1EncodableVector();
                //# id-aa-timeStampToken 包含一个指向对签名数据进行签名来进行内容提供的时间戳参考
                v.Add(new Org.BouncyCastle.Asn1.DerObjectIdentifier(tspOid));

                // The token is parsed as a single ASN.1 sequence; any other structure fails the
                // cast, and the method returns null.
                Org.BouncyCastle.Asn1.Asn1Sequence seq = (Org.BouncyCastle.Asn1.Asn1Sequence)tempstream.ReadObject();
                Org.BouncyCastle.Asn1.Asn1Encodable an1 = seq;
                v.Add(new Org.BouncyCastle.Asn1.DerSet(an1));

                unsignedAttributes.Add(new Org.BouncyCastle.Asn1.DerSequence(v));
                return unsignedAttributes;
            }
            catch (System.Exception e)
            {
                draberia.util.belneRel.logWrite(e.Message);
                return null;
            }
        }

        public string GetMergeHash()
        {
            // Digest of the merge data that the caller must sign; "" before any seal is loaded.
            if (null != m_signInfo)
                return m_signInfo.MergeHashB64;

            return "";
        }

        /// <summary>
        /// Stores the externally signed merge result on the current seal; SM2 results are first
        /// wrapped into PKCS#7 through GenSM2P7Data. Always returns 0, and does nothing when no
        /// seal is loaded.
        /// </summary>
        public int AddMergeSignData(String signResult)
        {
            if (null != m_signInfo)
            {

                if (m_signInfo.IsSM2)
                {
                    //国密标准的P7数据中需附加上SM2摘要算法
                    signResult = m_signInfo.GenSM2P7Data(signResult);
                }

                m_signInfo.MergeSignResult = signResult;
            }

            return 0;
        }

        /// <summary>
        /// 页数获取
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public int GetPageNum(String filePath)
        {
            // Returns the page count, or 0 when the file cannot be opened with the stored
            // password.
            PdfReader reader = null;
            int pageCount = 0;
            try
            {
                reader = new PdfReader(filePath, m_pdfPassword);
                pageCount = reader.NumberOfPages;
            }
            catch (System.Exception e)
            {
                draberia.util.belneRel.logWrite(e.Message);
            }
            finally
            {
                if (null != reader)
                    reader.Close();
            }

            return pageCount;
            
        }

		/// <summary>
		///兼容旧版本方法，配合WEBCERTCTL.OCX统一获取pdf中所有章的信息
		/// </summary>
		/// <returns>字符串,格式为“CN=CN1,serialNum=SN1;CN=CN2,serialNum=SN2;”
		///  分号表示行。
		/// </returns>
		public String GetAllSignatureOld(String filePath)
		{
			// Returns certificate name and serial pairs for the listed seals, filtered like
			// GetAllSignature, in the form "CN=A,serialNum=0A1B;CN=B,serialNum=FF;". Each pair is
			// read back from the signInfo XML; "" when there are none or on a global error.
			if (String.IsNullOrEmpty(filePath))
				return "";

			PdfReader reader = null;
			String certList = "";
			try
			{
				reader = new PdfReader(filePath, m_pdfPassword);
				if (null == reader || null == reader.AcroForm)
					return "";

				AcroFields fields = reader.AcroFields;
				List<String> namesSigned = fields.GetSignatureNames();
				List<PRAcroForm.FieldInformation> namesForm = reader.AcroForm.Fields;
				PRAcroForm.FieldInformation fi = null;
				String name = null;
				int number = 0;
				String oneSeal = null;

				for (int i = 0; i < namesForm.Count; i++)
				{
					fi = namesForm[i];
					number = fi.Ref.Number;
					name = fi.Name;

					//不存在签章块时
					if (!namesSigned.Contains(name))
					{
						continue;
					}
					//存在关键字的标签属性时，不算入被签章数中
					if (name.Contains("_QF_"))
					{
						continue;
					}

					//去掉二维码书签
					if (name.Contains("_QRCode"))
					{
						continue;
					}

					try
					{
						oneSeal = GetSignInfo(fields, name, number);
						if (String.IsNullOrEmpty(oneSeal))//兼容老版本
							oneSeal = GetSignInfoOld(fields, name, number);
					}
					catch(System.Exception e)
					{
						draberia.util.belneRel.logWrite(e.Message);
						continue;
					}
					
					if (!String.IsNullOrEmpty(oneSeal))
					{
						System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
						xmlDoc.XmlResolver = null;
						xmlDoc.LoadXml(oneSeal);                      
                        String strcn = draberia.util.XmlUtil.GetSingleNodeText(xmlDoc, "signInfo/certcn");
                        String strsn = draberia.util.XmlUtil.GetSingleNodeText(xmlDoc, "signInfo/certsn");
						// Both branches append the same pair, so the list simply grows with one
						// entry per seal.
						if (certList == "")
						{
							certList = "CN=" + strcn + ",serialNum=" + strsn + ";";
						}
						else
						{
							certList += "CN=" + strcn + ",serialNum=" + strsn + ";";
						}
					}
				}
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
			}
			finally
			{
				if (null != reader)
					reader.Close();
			}
			return certList;
		}

        /// <summary>
        /// Integer percentage of the current walk: 3 of 8 fields gives 37. A total of 0 or 1
        /// reports 100, which is also what a finished walk shows after the total is reset.
        /// </summary>
        public int GetSignatureProgress()
        {
            int ret = 100;
            if (1 < m_totalProgress)
            {
                ret = 100 * m_currentProgress / m_totalProgress;
            }

            return ret;
        }

		/// <summary>
		/// 一次删除所有章
		/// </summary>
		/// <param name="filePath"></param>
		/// <param name="xrefIds"></param>
		/// <returns></returns>
		public int DeleteAllSignature(String filePath, String xrefIds)
		{
			// Removes several seals given as object numbers separated by ";", such as "12;15".
			// Each id reopens the file and overwrites it with ExtractLastRevision for that seal,
			// so the ids are applied left to right on the current file. There is no last-signature
			// or certificate check, ids that match no signed field are skipped, and the whole
			// merge list is cleared. A non-numeric id returns 9.
			PdfReader reader = null;
			try
			{
				String[] xrefIDsList = xrefIds.Split(';');
				int i = 0;
				int j = xrefIDsList.Length;
				while (i < j)
				{

					reader = new PdfReader(filePath, m_pdfPassword);
					if (null == reader)
						return 1;

					// A file without a form stops the loop, and the method still reports success.
					if (null == reader.AcroForm)
					{
						break;
					}

					AcroFields fields = reader.AcroFields;
					
					List<String> namesSigned = fields.GetSignatureNames();
					List<PRAcroForm.FieldInformation> namesForm = reader.AcroForm.Fields;
					String name = null;
					name = GetSignName(reader, Int32.Parse(xrefIDsList[i]));
					if (!String.IsNullOrEmpty(name))
					{
						Stream src = fields.ExtractLastRevision(name);
						if (null != src)
						{
							src.Seek(0, SeekOrigin.Begin);
							byte[] buf = new byte[src.Length];
							int n = src.Read(buf, 0, 2048);

							while (n < src.Length)
							{
								buf[n++] = Convert.ToByte(src.ReadByte());
							}
							reader.Close();

							FileStream tf = new FileStream(filePath, FileMode.Create, FileAccess.Write);
							tf.Write(buf, 0, buf.Length);
							tf.Flush();
							tf.Close();
						}
					}
					i++;
				}
				if (null != reader)
					reader.Close();

				//撤章后清空合并信息
				m_mergeSignInfo.Clear();
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
				return 9;
			}
			return 0;
		}

		/// <summary>
		/// Stamps images described by infos, entries separated by ";", each "page,x,y,w,h,path"
		/// with an optional seventh value. The box is adjusted to x + 1.5, y - 0.5, w - 3 and h -
		/// 2, so "2,100,200,50,40,a.png" fits the image into 48 × 38 at (101.5, 199.5). Returns
		/// 5101 for an entry with fewer than six values, including an empty trailing entry, and 9
		/// on exceptions.
		/// </summary>
		public int AddSignImage(String sourceFilePath, String despeFilePath, String infos)
		{
			PdfReader reader = null;
			PdfStamper stamp = null;
			FileStream outStream = null;
			int ret = 0;
			try
			{
				reader = new PdfReader(sourceFilePath, m_pdfPassword);
				if (null == reader)
				{
					return 1001;
				}
				outStream = new FileStream(despeFilePath, FileMode.Create);
				stamp = new PdfStamper(reader, outStream);

				//添加打印内容
				String[] ary = infos.Split(';');
				int n = ary.Length;
				for(int i=0;i<n;i++)
				{
					String info = ary[i];//"1,22.1823,22.1823,1.1111,1.1111,D:/a.jpg"
					String[] oneInfo = info.Split(',');
					if(oneInfo.Length<6)
					{
						return 5101;
					}
					int pageNum = Int32.Parse(oneInfo[0].ToString());
					float x = float.Parse(oneInfo[1].ToString())+1.5f;
					float y = float.Parse(oneInfo[2].ToString())-0.5f;
					float w = float.Parse(oneInfo[3].ToString())-3;
					float h = float.Parse(oneInfo[4].ToString())-2; 
					String imgFile = oneInfo[5];
					int under = 0;
					if(oneInfo.Length == 7)
					{
						under = Int32.Parse(oneInfo[6].ToString());
					}

					float fw = reader.GetPageSize(pageNum).Right;
					float fh = reader.GetPageSize(pageNum).Top;
					DrabeRiaSharp.text.Image img = DrabeRiaSharp.text.Image.GetInstance(imgFile);
					if (null == img)
						return 2300;
					img.ScaleToFit(w,h);
					img.SetAbsolutePosition(x, y);

					PdfContentByte puc;
					// A seventh value of 1 puts the image on the over-content layer; any other
					// value puts it on the under-content layer.
					if (1 == under)
					{
						puc = stamp.GetOverContent(pageNum);
					}
					else
					{
						puc = stamp.GetUnderContent(pageNum);
					}
					puc.AddImage(img);
					// The source image file is deleted once it has been added, so the same path
					// cannot be stamped twice.
					File.Delete(imgFile);//添加图片打印成功后，则删除对应的图片文件

				}
				
				
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
				ret = 9;
			}
			finally
			{
				if (null != stamp)
				 stamp.Close();
				if(null != reader)
				 reader.Close();
				if (null != outStream)
				 outStream.Close();
			}
			return ret;
		}

		/// <summary>
		/// Walks the signed fields exactly like GetAllSignature and updates progress, but the XML
		/// it builds is not returned. Returns -1 for an empty path or a file without a form, and
		/// otherwise 0, even on errors.
		/// </summary>
		public int GetSignImage(String filePath)
        {
            if (String.IsNullOrEmpty(filePath))
                return -1;

            PdfReader reader = null;
            StringBuilder ret = new StringBuilder();
            try
            {
                reader = new PdfReader(filePath, m_pdfPassword);
                if (null == reader || null == reader.AcroForm)
                    return -1;

                AcroFields fields = reader.AcroFields;
                List<String> namesSigned = fields.GetSignatureNames();
                List<PRAcroForm.FieldInformation> namesForm = reader.AcroForm.Fields;
                PRAcroForm.FieldInformation fi = null;
                String name = null;
                int number = 0;
                String oneSeal = null;
                m_totalProgress = namesForm.Count; 
                if (0 < m_totalProgress)
                {
                    ret.Append("<signatures>");
                    
                    for (int i = 0; i < namesForm.Count; i++)
                    {
                        m_currentProgress = i + 1;
                        fi = namesForm[i];
                        number = fi.Ref.Number;
                        name = fi.Name;

                        //不存在签章块时
                        if (!namesSigned.Contains(name))
                        {
                            continue;
                        }
                        //存在关键字的标签属性时，不算入被签章数中
                        if (name.Contains("_QF_"))
                        {
                            continue;
                        }

                        //去掉二维码书签
                        if (name.Contains("_QRCode"))
                        {
                            continue;
                        }

                        oneSeal = GetSignInfo(fields, name, number);
                        if (String.IsNullOrEmpty(oneSeal))//兼容老版本
                            oneSeal = GetSignInfoOld(fields, name, number);
                        ret.Append(oneSeal);
                    }

                    ret.Append("</signatures>");
                }
            }
            catch (System.Exception e)
            {
                draberia.util.belneRel.logWrite(e.Message);
            }
            finally
            {
                if (null != reader)
                    reader.Close();
            }

            //统一章进度信息
            m_totalProgress = 0;
            return 0;
        }

		/// <summary>
		/// Adds a visible fingerprint field named "&lt;generated&gt;_Finger" on pageNo, centred at
		/// (posX, posY), showing picPath. The contact entry stores Base64 of contact in the system
		/// default encoding, which GetSignInfo later returns as it is. Contents is left empty and
		/// the whole result is written to despeFilePath; returns 1 on any failure.
		/// </summary>
		public int SetFingerSign(String sourceFilePath, String despeFilePath, String picPath, String contact, int pageNo, int posX, int posY, int width, int height)
        {
            PdfReader reader = null;
            PdfStamper stamp = null;
            PdfSignatureAppearance sap = null;
            MemoryStream content = null;
            try
            {
                reader = new PdfReader(sourceFilePath, m_pdfPassword);
                AcroFields fields = reader.AcroFields;
                List<String> namesSigned = fields.GetSignatureNames();

                content = new MemoryStream();
                stamp = PdfStamper.CreateSignature(reader, content, '\0', getCreateSignatureTmpFile(), true);
				//应设为True 强制完整的pdf版本
                sap = stamp.SignatureAppearance;

                String fingerName = sap.FieldName + "_Finger";

                //防止重名
                int tmp = 1;
                while (namesSigned.Contains(fingerName))
                {
                    fingerName += tmp;
                    tmp++;
                }

                Rectangle pageSize = reader.GetPageSize(pageNo);
                // Half sizes use integer division: posX 200 with width 75 gives 163 to 237.
                Rectangle rectangle = new Rectangle(posX - width / 2, posY - height / 2, posX + width / 2, posY + height / 2);
                sap.SetVisibleSignature(rectangle, pageNo, fingerName);

                sap.SignatureGraphic = Image.GetInstance(picPath);
                sap.SignatureGraphic.SetAbsolutePosition(rectangle.Left, rectangle.Bottom);
                sap.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.GRAPHIC_AND_DESCRIPTION;

                // Encoding.Default is the system code page, so reading the contact back as text
                // needs the same code page.
                sap.Contact = Convert.ToBase64String(Encoding.Default.GetBytes(contact));

                sap.Acro6Layers = true;
                    //如果不设置此项，会导致GetSignatureInfo 取不到指印章
                sap.Layer2Text = "";

                PdfSignature dic = new PdfSignature(PdfName.ADOBE_PPKMS, PdfName.ADBE_PKCS7_SHA1);

                // The signature dictionary copies the appearance's date and any reason, location
                // and contact, with an empty signer name.
                dic.Date = new PdfDate(sap.SignDate);
                String contectfdf = "";
                dic.Name = contectfdf;
                if (null != sap.Reason)
                    dic.Reason = sap.Reason;
                if (null != sap.Location)
                    dic.Location = sap.Location;
                if (null != sap.Contact)
                    dic.Contact = sap.Contact;

                sap.CryptoDictionary = dic;
                Dictionary<PdfName, int> exc = new Dictionary<PdfName, int>();
                exc.Add(PdfName.CONTENTS, SIGN_RANGE_SIZE * 2 + 2);
                sap.PreClose(exc);

                PdfDictionary dic2 = new PdfDictionary();
                dic2.Put(PdfName.CONTENTS, new PdfString("").SetHexWriting(true));
                sap.Close(dic2);

                byte[] outc = new Byte[content.Length];
                content.Seek(0, SeekOrigin.Begin);
                int n = content.Read(outc, 0, 2048);
                while (n < content.Length)
                {
                    outc[n++] = Convert.ToByte(content.ReadByte());
                }

                File.WriteAllBytes(despeFilePath, outc);

            }
            catch (System.Exception e)
            {
                draberia.util.belneRel.logWrite(e.Message);
                return 1;
            }
            finally
            {
                if (null != reader)
                    reader.Close();
            }

			return 0;

        }


		/// <summary>
		/// Returns the GetSignInfo result for the field with object number xrefId, which for
		/// fingerprint fields is their stored contact string; there is no fallback to the old
		/// format. Errors yield "".
		/// </summary>
		public String GetFingerTemplate(String filePath, int xrefId)
		{
			PdfReader reader = null;
			String signInfoXml = "";
			try
			{
				reader = new PdfReader(filePath, m_pdfPassword);
				if (null == reader || null == reader.AcroForm)
					return "";

				AcroFields fields = reader.AcroFields;
				String name = null;
				name = GetSignName(reader, xrefId);
				if (String.IsNullOrEmpty(name))
					return "";

				signInfoXml = GetSignInfo(fields,name, xrefId);
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
			}
			finally
			{
				if (null != reader)
					reader.Close();
			}

			return signInfoXml;
		}

		/// <summary>
		/// Removes a seal like DeleteSignature, with the same last-signature rule and merge list
		/// cleanup, but without any certificate check. Returns 1, 2, 5, 9 or 0 as in
		/// DeleteSignature.
		/// </summary>
		public int DeleteFingerSign(String filePath, int xrefId)
		{
			PdfReader reader = null;
			try
			{
				reader = new PdfReader(filePath, m_pdfPassword);
				if (null == reader || null == reader.AcroForm)
					return 1;

				AcroFields fields = reader.AcroFields;
				List<String> namesSigned = fields.GetSignatureNames();
				List<PRAcroForm.FieldInformation> namesForm = reader.AcroForm.Fields;
				String name = null;
				name = GetSignName(reader, xrefId);
				if (String.IsNullOrEmpty(name))
					return 2;

				//指印章只能删除最后一个
				if (!fields.IsLastSignature(name))
					return 5;
				//读取pdf当前的最后修订版本
				Stream src = fields.ExtractLastRevision(name);
				if (null == src)
					return 1;

				src.Seek(0, SeekOrigin.Begin);
				byte[] buf = new byte[src.Length];
				int n = src.Read(buf, 0, 2048);

				while (n < src.Length)
				{
					buf[n++] = Convert.ToByte(src.ReadByte());
				}
				reader.Close();

				FileStream tf = new FileStream(filePath, FileMode.Create, FileAccess.Write);
				tf.Write(buf, 0, buf.Length);
				tf.Flush();
				tf.Close();

				//查询合并列表中的撤销章的项目并删除该项.
				if (0 < m_mergeSignInfo.Count)
				{
					for (int i = 0; i < m_mergeSignInfo.Count; i++)
					{
						draberia.sign.Signature signature = m_mergeSignInfo[i];
						if (signature.FieldName == name.ToString())
						{
							//找到项并删除
							m_mergeSignInfo.RemoveAt(i);
							break;
						}
					}
				}

			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
				return 9;
			}
			finally
			{
				if (null != reader)
					reader.Close();
			}
			return 0;
		}

		/// <summary>
		/// 获取签署的章的数目
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public int GetSignNum(String filePath)
		{
			// Counts every field name the library reports as signed, QR code, fingerprint and
			// "_QF_" fields included; 0 for an empty path, a file without a form or an error.
			int ret = 0;
			if (String.IsNullOrEmpty(filePath))
				return ret;

			PdfReader reader = null;

			try
			{
				reader = new PdfReader(filePath, m_pdfPassword);
				if (null == reader || null == reader.AcroForm)
					return ret;

				AcroFields fields = reader.AcroFields;
				List<String> namesSigned = fields.GetSignatureNames();
				ret = namesSigned.Count;
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
			}
			finally
			{
				if (null != reader)
				{
					reader.Close();
					reader.Dispose();
					GC.Collect();//强制Com执行release aco_fields,防止文件锁
				}
			}
			return ret;
		}

		/// <summary>
		/// 设置PDF密码
		/// </summary>
		/// <param name="password"></param>
		/// <param name="filepath"></param>
		/// <returns></returns>
		public int SetPdfPassword(String password, String filepath)
		{
			// Checks password against filepath before keeping it: an encrypted file that does not
			// open with full permissions gives 1003, and an open failure gives 1002. Without a
			// path the password is stored unchecked. The stored bytes are used by every later
			// reader of this instance.
			int ret = 0;
			byte[] spassword = System.Text.Encoding.UTF8.GetBytes(password);
			if ((filepath != null) && (filepath.Length > 0))
			{
				try
				{
					PdfReader reader = new PdfReader(filepath, spassword);
					if (reader.IsEncrypted() && !reader.IsOpenedWithFullPermissions)
					{
						ret = 1003;//验证失败
					}
					reader.Close();
				}
				catch
				{
					ret = 1002;//校验失败
				}
			}
			if (0 == ret)
			{
				m_pdfPassword = spassword;
			}
			return ret;
		}

		/// <summary>
		/// 更改PDF的用户密码和所有者密码，加密PDF文档
		/// </summary>
		/// <returns></returns>
		public int ChangePdfPassword(String sourcepath, String sourcepsw, String desppath, String desppsw, String despownerpsw, int permissions)
		{
			// Opens sourcepath with sourcepsw (UTF-8) and writes an encrypted copy to desppath
			// with the given user password, owner password and permission bits. An empty owner
			// password is replaced by the user password. Returns 0 on success and 2 on any
			// exception.
			int rtn = 1;
			PdfReader reader = null;
			Stream fos = null;
			try
			{
				reader = new PdfReader(sourcepath, System.Text.Encoding.UTF8.GetBytes(sourcepsw));//设置原始文件的用户密码
				fos = new FileStream(desppath, FileMode.Create);
				if (reader != null && fos != null)
				{
					//使用128不能改写权限
					if (despownerpsw == null || despownerpsw.Length == 0)
						despownerpsw = desppsw;
					PdfEncryptor.Encrypt(reader, fos, true, desppsw, despownerpsw, permissions);
					rtn = 0;
				}
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
				rtn = 2;
			}

			if (null != reader)
			{
				reader.Close();
				reader.Dispose();
			}

			if (null != fos)
			{
				fos.Close();
				fos.Dispose();
			}

			return rtn;
		}

		/// <summary>
		/// 获取数字签名原文
		/// </summary>
		/// <param name="filePath"></param>
		/// <param name="xrefId"></param>
		/// <returns></returns>
		public string GetSignResult(String filePath, int xrefId)
		{
			// Returns the raw Contents bytes of the signature with object number xrefId as Base64.
			// For containers written by AddSignDataEx this is all 8000 reserved bytes, trailing
			// zero padding included. Errors yield "".
			PdfReader reader = null;
			String p7Base64 = "";
			try
			{
				reader = new PdfReader(filePath, m_pdfPassword);
				if (null == reader || null == reader.AcroForm)
					return "";

				AcroFields fields = reader.AcroFields;
				String name = null;
				name = GetSignName(reader, xrefId);
				if (String.IsNullOrEmpty(name))
					return "";

				PdfDictionary v = fields.GetSignatureDictionary(name);
				PdfString contents = v.GetAsString(PdfName.CONTENTS);
				if (null == contents)
					return "";

				byte[] p7 = contents.GetOriginalBytes();
				p7Base64 = System.Convert.ToBase64String(p7);
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
			}
			finally
			{
				if (null != reader)
					reader.Close();
			}

			return p7Base64;
		}
		
		/// <summary>
		/// 设置项目标识
		/// </summary>
		/// <param name="nFlag">项目标识</param> 
		/// <returns> 0:成功；其它:失败</returns>
		public int SetProjectFlag(int nFlag)
		{
			int ret = 0;
			// The flag is static, so it applies to every instance and to every Signature created
			// afterwards.
			m_ProjectFlag = nFlag;
			return ret;
		}

		/// <summary>
		/// 获取项目标识
		/// </summary>
		/// <returns>项目标识</returns> 
		public int GetProjectFlag()
		{
			return m_ProjectFlag;
		}


        /// <summary>
        /// 配合WEBCERTCTL.OCX统一获取pdf中指定的章的数目
        /// 增加过滤条件
        /// </summary>
        /// <returns>返回满足条件的章的数目
        /// </returns>
        public int GetSealNumByFilter(String filePath, String page, String type)
        {
            // Counts seals matching the page and type filters. Unlike GetSignatureByFilter it
            // always builds the page array and does not skip "_QF_" children; a child resolves to
            // its parent, so a seal split over three pages counts three times. Unsigned fields
            // produce "" and are not counted.
            if (String.IsNullOrEmpty(filePath))
                return 0;

            PdfReader reader = null;
            int[] pages = null;
            draberia.sign.Signature sign = null;
            int nSealNum = 0;//满足条件的章的数目
            try
            {
                reader = new PdfReader(filePath, m_pdfPassword);
                if (null == reader || null == reader.AcroForm)
                    return 0;

                if (String.IsNullOrEmpty(page))
                    page = "0";

                sign = new draberia.sign.Signature();
                sign.PosPage = page;
                pages = sign.GetPageNums(reader.NumberOfPages);


                AcroFields fields = reader.AcroFields;
                List<String> namesSigned = fields.GetSignatureNames();
                List<PRAcroForm.FieldInformation> namesForm = reader.AcroForm.Fields;
                PRAcroForm.FieldInformation fi = null;
                String name = null;
                int number = 0;
                String oneSeal = null;
                verifyedDic.Clear();
                for (int i = 0; i < namesForm.Count; i++)
                {
                    fi = namesForm[i];
                    number = fi.Ref.Number;
                    name = fi.Name;

                    //去掉二维码书签
                    if (name.Contains("_QRCode"))
                    {
                        continue;
                    }

                    oneSeal = GetSignInfo(fields, name, number, pages, type);
                    if (!String.IsNullOrEmpty(oneSeal))
                        nSealNum++;

                }
                // Cleared again at the end, so cached XML never outlives this call.
                verifyedDic.Clear();
            }
            catch (System.Exception e)
            {
                draberia.util.belneRel.logWrite(e.Message);
                return 0;
            }
            finally
            {
                if (null != reader)
                    reader.Close();
            }

            return nSealNum;
        }

		/// <summary>
		/// PDF添加批注
		/// </summary>
		/// <param name="srcFilePath"></param>
		/// <param name="despFilePath"></param>
		/// <param name="page"></param>
		/// <param name="posX"></param>
		/// <param name="posY"></param>
		/// <param name="content"></param>
		/// <param name="author"></param>
		/// <param name="date"></param>
		/// <returns></returns>
		public int AddComment(string srcFilePath, string despFilePath, int page, int posX, int posY, string content, string author, string date)
		{
			// Adds an 18 × 18 yellow text note at (posX, posY) on page and writes the result to
			// despFilePath. A page beyond the page count is ignored without an error. Errors
			// return 1002.
			int ret = 0;
			PdfReader reader = null;
			PdfStamper stamp = null;
			try
			{
				reader = new PdfReader(srcFilePath, m_pdfPassword);
				stamp = new PdfStamper(reader, new FileStream(despFilePath, FileMode.Create));
				Rectangle rectangle = new Rectangle(posX, posY, posX + 18, posY + 18);
				PdfAnnotation comment = PdfAnnotation.CreateText(stamp.Writer, rectangle, author,
					content, true, "Comment");
				//转换日期，例如本地获取的24小时制的20161231235756
				PdfDate tmDate=new PdfDate();
				if(!String.IsNullOrEmpty(date))
				{
					// The substrings start at index 2, so the input is read as a PDF date like
					// "D:20161231235756", which gives 2016-12-31 23:57:56. A 14-digit value
					// without the prefix is too short for the last substring and makes the method
					// return 1002.
					String tmp=date.Substring(2,4);
					String tmpFinal=tmp+"-";
					tmp=date.Substring(6,2);
					tmpFinal += tmp+"-";
					tmp=date.Substring(8,2);
					tmpFinal += tmp+" ";
					tmp=date.Substring(10,2);
					tmpFinal += tmp+":";
					tmp=date.Substring(12,2);
					tmpFinal += tmp+":";
					tmp=date.Substring(14,2);
					tmpFinal += tmp ;
					tmDate =new PdfDate(Convert.ToDateTime(tmpFinal));
				}
				// Without a date argument, the note keeps the default PdfDate created above.
				comment.Put(PdfName.M, tmDate);
				comment.Color = new BaseColor(System.Drawing.Color.Yellow);
				if (page <= reader.NumberOfPages)
				{
					stamp.AddAnnotation(comment, page);
				}
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
				ret = 1002;
			}

			if (null != stamp)
			{
				stamp.Close();
			}

			if (null != reader)
			{
				reader.Close();
			}

			return ret;
		}

		/// <summary>
		/// Adds the notes listed in mergeInfo under /CommentData/CommentList/Comment to fileName
		/// and writes the result to despFilePath. A missing page, rect, author, content or date
		/// keeps the value of the previous note. The password parameter is not used; reading uses
		/// the stored password. Errors return 1002.
		/// </summary>
		public int mergeComment(string fileName, string despFilePath, string password, string mergeInfo)
		{
			int ret=0;
			int page=0;
			int posX=0;
			int posY=0;
			string author="";
			string content="";
			PdfReader reader = null;
			PdfStamper stamp = null;
			try
			{
				reader = new PdfReader(fileName, m_pdfPassword);
				stamp = new PdfStamper(reader, new FileStream(despFilePath, FileMode.Create));
				Rectangle rectangle=null;
				PdfAnnotation comment = null;
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.XmlResolver = null;
				xmlDoc.LoadXml(mergeInfo);
				XmlNodeList commentNodes = xmlDoc.SelectNodes("/CommentData/CommentList/Comment");
				PdfDate tempD =new PdfDate();
				for (int i = 0; i < commentNodes.Count; i++)
				{
					string temp =draberia.util.XmlUtil.GetElementText((XmlElement)commentNodes[i], "page");
					//请求批注返回的xml中page可能为空
					if (!String.IsNullOrEmpty(temp))
						page = Convert.ToInt32(temp);

					temp = draberia.util.XmlUtil.GetElementText((XmlElement)commentNodes[i], "rect");
					if (!String.IsNullOrEmpty(temp))
					{
						// "[100, 200, 118, 218]" yields posX 100 and posY 200; a fractional value
						// such as "100.5" throws, and the method returns 1002.
						string tempstr=temp.Replace("[","");
						tempstr=tempstr.Replace("]","");
						string[] rect=tempstr.Split(',');
						posX = Convert.ToInt32(rect[0]);
						posY = Convert.ToInt32(rect[1]);
					}
					temp = draberia.util.XmlUtil.GetElementText((XmlElement)commentNodes[i], "author");
					if (!String.IsNullOrEmpty(temp))
						author = temp;
					temp = draberia.util.XmlUtil.GetElementText((XmlElement)commentNodes[i], "content");
					if (!String.IsNullOrEmpty(temp))
						content = temp;
					temp = draberia.util.XmlUtil.GetElementText((XmlElement)commentNodes[i], "date");
					if (!String.IsNullOrEmpty(temp))
					{
						// Same "D:" date layout as in AddComment, so dates produced by GetComment
						// can be fed back unchanged.
						string tmp=temp.Substring(2,4);
						string tmpFinal=tmp+"-";
						tmp=temp.Substring(6,2);
						tmpFinal += tmp+"-";
						tmp=temp.Substring(8,2);
						tmpFinal += tmp+" ";
						tmp=temp.Substring(10,2);
						tmpFinal += tmp+":";
						tmp=temp.Substring(12,2);
						tmpFinal += tmp+":";
						tmp=temp.Substring(14,2);
						tmpFinal += tmp ;
						tempD =new PdfDate(Convert.ToDateTime(tmpFinal));
					}
					rectangle = new Rectangle(posX, posY, posX + 18, posY + 18);
					comment = PdfAnnotation.CreateText(stamp.Writer, rectangle, author,
						content, true, "Comment");
					comment.Put(PdfName.M, tempD);
					comment.Color = new BaseColor(System.Drawing.Color.Yellow);
					stamp.AddAnnotation(comment, page);
				}
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
				ret = 1002;
			}

			if (null != stamp)
			{
				stamp.Close();
			}

			if (null != reader)
			{
				reader.Close();
			}

			return ret;
		}

		private string GetCommentInfo(int page, PdfObject obj)
		{
			// Writes one Comment element with page, object number, rectangle, modification date,
			// author and text. An annotation without M or T throws, and callers turn that into
			// 1002.
			PdfDictionary annotation = (PdfDictionary)PdfReader.GetPdfObject(obj);
			StringBuilder builder = new StringBuilder();
			builder.Append("<Comment>");
			builder.Append("<page>");
			builder.Append(page);
			builder.Append("</page>");
			//Id字段
			PRIndirectReference annotRef = (PRIndirectReference)obj;
			builder.Append("<xrefId>");
			builder.Append(annotRef.Number);
			builder.Append("</xrefId>");
			PdfArray rect = annotation.GetAsArray(PdfName.RECT);
			builder.Append("<rect>");
			builder.Append(rect.ToString());
			builder.Append("</rect>");
			builder.Append("<date>");
			builder.Append(annotation.GetAsString(PdfName.M).ToString());
			builder.Append("</date>");
			builder.Append("<author>");

			builder.Append(annotation.GetAsString(PdfName.T).ToString());
			builder.Append("</author>");

			builder.Append("<content>");
			builder.Append(annotation.GetAsString(PdfName.CONTENTS).ToUnicodeString());
			builder.Append("</content>");


			builder.Append("</Comment>");
			return builder.ToString();
		}

		/// <summary>
		/// Lists the text annotations of every page as CommentData XML with retCode 0. On an error
		/// the list is replaced by a msg element and retCode becomes 1002.
		/// </summary>
		public String GetComment(String filePath)
		{
			StringBuilder builder = new StringBuilder();

			long retcode = 0;
			PdfReader reader = null;
			try
			{                
				builder.Append("<CommentData>");
				{
                    reader = new PdfReader(filePath, m_pdfPassword);
					builder.Append("<CommentList>");
					for (int i = 1; i <= reader.NumberOfPages; i++)
					{
						PdfDictionary pdictionary = reader.GetPageN(i);
						PdfArray annots = (PdfArray)PdfReader.GetPdfObject(pdictionary.Get(PdfName.ANNOTS));
						if ((null == annots) || (0 == annots.Size))
						{
							continue;
						}
						foreach (PdfObject objet in annots.ArrayList)
						{
							PdfDictionary annotation = (PdfDictionary)PdfReader.GetPdfObject(objet);
							// Only annotations with subtype Text are listed, so links, widgets and
							// other kinds are skipped.
							if (annotation.Get(PdfName.SUBTYPE).Equals(PdfName.TEXT))
							{
								builder.Append(GetCommentInfo(i, objet));
							}
						}
					}
					builder.Append("</CommentList>");
				}
			}
			catch (System.Exception e)
			{
				builder.Remove(0, builder.Length);
				builder.Append("<msg>");
				builder.Append(e.Message);
				builder.Append("</msg>");
				draberia.util.belneRel.logWrite(e.Message);
				retcode = 1002;//初始化读取器失败
			}
			if (null != reader)
			{
				reader.Close();
			}
			builder.Append("<retCode>");
			builder.Append(retcode);
			builder.Append("</retCode>");
			builder.Append("</CommentData>");
			return builder.ToString();
		}
		/// <summary>
		/// Removes the annotation whose object number equals id. A page from 1 to the page count
		/// limits the search to that page; any other page searches all pages. Returns the removed
		/// Comment XML followed by retCode 0, or only retCode -1 when nothing matched, or 1002 on
		/// any error; the output is written to despFilePath in each case.
		/// </summary>
		public String RemoveComment(String srcFilePath, String despFilePath, int id, int page)
		{
			StringBuilder builder = new StringBuilder();
			int ret = -1;//-1表示删除未成功                   
			PdfReader reader = null;
			PdfStamper stamp = null;

			try
			{
				bool stopAfterPage = false;
                reader = new PdfReader(srcFilePath, m_pdfPassword);
				stamp = new PdfStamper(reader, new FileStream(despFilePath, FileMode.Create));
				for (int i = 1; i <= reader.NumberOfPages; i++)
				{
					// A valid page makes the loop jump straight to it, and stopAfterPage ends the
					// search after that page.
					if ((page >= 1) && (page <= reader.NumberOfPages))
					{
						i = page;
						stopAfterPage = true;
					}
					PdfDictionary pdictionary = reader.GetPageN(i);

					//查找所有annotation对象
					PdfArray annots = (PdfArray)PdfReader.GetPdfObject(pdictionary.Get(PdfName.ANNOTS));
					if ((null == annots) || (0 == annots.Size))
					{
						if (stopAfterPage)
						{
							break;
						}
						continue;
					}
					int index = 0;
					foreach (PdfObject objet in annots.ArrayList)
					{
						PRIndirectReference tPRIndirectReference = (PRIndirectReference)objet;
						int aa = tPRIndirectReference.Number;

                        // Matches the indirect object number that GetComment reports as xrefId; an
                        // annotation stored directly rather than by reference fails the cast and
                        // yields 1002.
                        if (id == tPRIndirectReference.Number)
						{
							// The page argument is passed rather than the loop page, so a search
							// across all pages reports the page argument in the returned XML.
							builder.Append(GetCommentInfo(page, objet));
							// The loop breaks right after Remove, so the array is not enumerated
							// any further once it has changed.
							annots.Remove(index);
							stopAfterPage = true;
							ret = 0;
							break;
						}
						index++;
					}
					if (stopAfterPage)
					{
						break;
					}
				}
			}
			catch (System.Exception e)
			{
				builder.Remove(0, builder.Length);
				builder.Append("<msg>");
				builder.Append(e.Message);
				builder.Append("</msg>");
				draberia.util.belneRel.logWrite(e.Message);
				ret = 1002;//初始化读取器失败
			}
			if (null != stamp)
			{
				stamp.Close();
			}
			if (null != reader)
			{
				reader.Close();
			}
			builder.Append("<retCode>");
			builder.Append(ret);
			builder.Append("</retCode>");
			return builder.ToString();
		}
        /// <summary>
        /// 关闭并释放转换用的文档对象
        /// </summary>
        /// <returns></returns>
        private int ConvertDocClose()
        {
            // Closes the shared image document and its writer and clears both fields, so the next
            // nFlag 1 call fails with 2317 until nFlag 0 opens a new one.
            if (null != m_Doc && m_Doc.IsOpen())
            {
                m_Doc.Close();
                m_Doc = null;
            }

            if (null != m_PdfWriter)
            {
                m_PdfWriter.Close();
                m_PdfWriter = null;
            }

            return 0;
        }


        /// <summary>
        /// 图片转换成pdf
        /// </summary>
        /// <param name="srcFilePath"></param>
        /// <param name="pdfFilePath"></param>
        /// <param name="pageWidth"></param>
        /// <param name="pageHeight"></param>
        /// <param name="picTrans"></param>
        /// <param name="nFlag">0表示创建新PDF文件,1表示添加图片，2表示关闭文件，4表示将PDF文件转为灰度</param>
        /// <returns></returns>
        public int ConvertPicToPdfEx(String srcFilePath, String pdfFilePath, float pageWidth, float pageHeight, int picTrans,
                                    int nFlag)
        {
            //ConvertPicToPdfEx 支持合一章绑定与解绑章应用调用
            int ret = 0;

            // Flag 4 is handled separately: a one-shot grayscale conversion that leaves m_Doc
            // untouched.
            if (4 == nFlag)
            {
                return ConvertPDFToGray(srcFilePath, pdfFilePath);
            }

            try
            {
                // Flag 0 discards any open document and opens a new one at pdfFilePath; flag 2
                // only closes. Both return 0 without reading srcFilePath.
                if ((0 == nFlag) || (2 == nFlag))
                {
                    ConvertDocClose(); //清除已存在对象
                    if (0 == nFlag)
                    {
                        m_Doc = new Document(new Rectangle(pageWidth, pageHeight));
                        m_PdfWriter = PdfWriter.GetInstance(m_Doc, new FileStream(pdfFilePath, FileMode.Create, FileAccess.Write));
                        m_Doc.Open();
                    }

                    return 0;
                }
                else
                {
                    //创建文档失败
                    if ((null == m_Doc) || (null == m_PdfWriter))
                    {
                        // Any other flag needs a document from an earlier flag-0 call; otherwise
                        // the method returns 2317.
                        ret = 2317;
                        throw new System.Exception("m_Doc or m_PdfWriter is null!");
                    }
                }


                String[] pathList = srcFilePath.Split(';');
                int n = pathList.Length;
                for (int i = 0; i < n; i++)
                {
                    //预先做类型转换 TIFF to PNG START
                    if (1 == picTrans)
                    {
                        // The native conversion runs on each path before loading; a nonzero result
                        // becomes the return code, and the document is closed.
                        long tgTransRes = TGImageTrans(pathList[i], 1);//esigModeTif2Png
                        if (0 != tgTransRes)
                        {
                            ret = Convert.ToInt32(tgTransRes);
                            throw new System.Exception("TGImageTrans is failed!");
                        }
                    }

                    //TIFF to PNG END
                    DrabeRiaSharp.text.Image img = DrabeRiaSharp.text.Image.GetInstance(pathList[i]);
                    //按照页面比例缩放
                    float scaleX = pageWidth / img.Width;
                    float scaleY = pageHeight / img.Height;
                    float scale = (scaleX < scaleY) ? scaleX : scaleY;
                    float widthInPt = img.Width * scale;
                    float heightInPt = img.Height * scale;
                    img.ScaleAbsolute(widthInPt, heightInPt);
                    // Margins and page size are reset before each image, and each image starts on
                    // a new page.
                    m_Doc.SetMargins(0, 0, 0, 0);
                    m_Doc.SetPageSize(new Rectangle(pageWidth, pageHeight));
                    m_Doc.NewPage();
                    m_Doc.Add(img);
                }
            }
            catch (System.Exception e)
            {
                // A code already set, 2317 or the native code, is kept; other errors give 1002.
                // The document is closed either way, so later flag-1 calls fail until flag 0 is
                // used again.
                if (0 == ret)
                    ret = 1002; //版本过低等不支持转换的信息

                ConvertDocClose();
                draberia.util.belneRel.logWrite(e.Message);
            }
            finally
            {
                if (2 == nFlag)//读取完毕后关闭文件
                {
                    ConvertDocClose();
                }
            }
            return ret;
        }

        /// <summary>
        /// 去除pdf表单域，打平到页面
        /// </summary>
        /// <param name="fileNameExisting"></param>
        /// <param name="fileNameNew"></param>
        public void PDFFormFaltenting(string fileNameExisting, string fileNameNew)
        {
            // Writes a copy of the file with its form fields flattened into page content.
            // Exceptions are not caught here; the using blocks still close both files.
            using (FileStream fs = new FileStream(fileNameExisting, FileMode.Open))
            {
                using (FileStream o = new FileStream(fileNameNew, FileMode.Create))
                {
                    PdfReader reader = new PdfReader(fs);
                    PdfStamper stamper = new PdfStamper(reader, o);
                    stamper.FormFlattening = true;
                    stamper.Close();
                    reader.Close();
                }
            }
        }
        /// <summary>
        /// 加入灰度
        /// </summary>
        /// <param name="srcFilePath"></param>
        /// <param name="despFilePath"></param>
        /// <returns></returns>
        public int ConvertPDFToGray(string srcFilePath, string despFilePath)
        {
            // Converts a PDF to grayscale. The source is first flattened into a temporary file;
            // each page is then grayed in the reader, imported and drawn onto a new page of the
            // same size and rotation. The temporary file is deleted in every case, and errors
            // return 1002.
            int ret = 0;

            String tmpFilePath = getCreateSignatureTmpFile();

            PdfReader reader = null;

            try
            {
                PdfContentToGrayscaleConverter grayConverter = new PdfContentToGrayscaleConverter();
                PDFFormFaltenting(srcFilePath, tmpFilePath);

                reader = new PdfReader(tmpFilePath);//打平后的临时文件
                using (FileStream os = new FileStream(despFilePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                {
                    // The first page's rotated size is only the initial size; each page sets its
                    // own size before NewPage.
                    Document document = new Document(reader.GetPageSizeWithRotation(1));
                    PdfWriter writer = PdfWriter.GetInstance(document, os);
                    document.Open();
                    PdfContentByte cb = writer.DirectContent;
                    int n = reader.NumberOfPages;
                    for (int pNum = 1; pNum <= n; pNum++)
                    {
                        //处理/Rotate,打灰度后会产生旋转问题
                        Rectangle size = reader.GetPageSizeWithRotation(pNum);

                        document.SetPageSize(size);
                        document.NewPage();


                        bool isLast = (pNum == n);
                        // The converter changes the reader's page content in place, so it runs
                        // before the page is imported; it is told which page is the last one.
                        grayConverter.Convert(reader, pNum, isLast);//打灰度
                        // Rotated pages are drawn with a matrix that undoes the rotation: for 90°,
                        // (0, -1, 1, 0, 0, h) maps (x, y) to (y, h - x), so (0, 0) lands at (0,
                        // h).
                        PdfImportedPage page = writer.GetImportedPage(reader, pNum);

                        //旋转90,180,270度
                        if (size.Rotation == 90)
                            cb.AddTemplate(page, 0, -1, 1, 0, 0, size.Height);//在X Y坐标进行旋转
                        else if (size.Rotation == 270)
                            cb.AddTemplate(page, 0, 1, -1, 0, size.Width, 0);
                        else if (size.Rotation == 180)
                            cb.AddTemplate(page, -1, 0, 0, -1, size.Width, size.Height);
                        else
                            cb.AddTemplate(page, 1, 0, 0, 1, 0, 0);

                    }


                    document.Close();
                    document.Dispose();
                    document = null;

                    writer.Close();
                    writer.Dispose();
                    writer = null;

                    reader.Close();
                    reader.Dispose();
                    reader = null;
                }
            }
            catch (System.Exception e)
            {
                if (null != reader)
                    reader.Close();


                if (0 == ret)
                    ret = 1002; //版本过低等不支持转换的信息

                draberia.util.belneRel.logWrite(e.Message);
            }
            finally
            {
                File.Delete(tmpFilePath);
            }

            return ret;


        }

		/// <summary>
		/// 保留旧有接口返回章列表
		/// 新建合并接口用于合并章
		/// 原接口中合并时使用此方法
		/// </summary>
		/// <param name="nFlag"> 0：返回合并章信息列表 1： 返回已完成合并的章列表自定义XML格式</param>
		/// <returns></returns>
		public String GetMergeInfoEx(int nFlag)
		{
			// Flag 0 returns the path of the classic merge file from GetMergeInfo, which also ends
			// any signing session. Flag 1 returns inline XML with each entry's XmlSrcData wrapped
			// in a TGMergeInfList element inside a root of the same name. Other flags, or an empty
			// merge list, return "".
			if ((null == m_mergeSignInfo) || (0 >= m_mergeSignInfo.Count))
				return "";

			String strFinal = "";

			try
			{
				//传统的文件结构
				if (0 == nFlag)
				{
					strFinal = GetMergeInfo();
				}
				//新加入的文件结构
				else if (1 == nFlag)
				{
					strFinal += "<TGMergeInfList>";
					for (int i = 0; i < m_mergeSignInfo.Count; i++)
					{
						strFinal += "<TGMergeInfList>";

						strFinal += m_mergeSignInfo[i].XmlSrcData;
						
						strFinal += "</TGMergeInfList>";
					}
					strFinal += "</TGMergeInfList>";
				}
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
				strFinal = "";
			}

			return strFinal;
		}

		/// <summary>
		/// Null or empty text gives null rather than an empty array, so readers opened with it are
		/// opened without a password.
		/// </summary>
		private static byte[] StringToByte(String str)
		{
			byte[] pswByte = null;
			if (!String.IsNullOrEmpty(str))
			{
				pswByte = System.Text.Encoding.UTF8.GetBytes(str);
			}
			return pswByte;
		}

		/// <summary>
		/// Opens a reader or throws. With isUsePswForce false and a password that fails, a second
		/// attempt is made without any password. With isUsePswForce true the reader must have full
		/// permissions, which an encrypted file only grants when opened with its owner password.
		/// </summary>
		public static PdfReader GetPdfReader(String filePath, String password, bool isUsePswForce = true)
		{
			if (String.IsNullOrEmpty(filePath))
			{
				throw new System.Exception("string.IsNullOrEmpty(filePath)");
			}
			byte[] pswByte = StringToByte(password);
			PdfReader pdfReader = null;
			try
			{
				pdfReader = new PdfReader(filePath, pswByte);
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
				pdfReader = null;
				if (!isUsePswForce && (null != pswByte))
				{
					//在密码不对的情况下也能强制读取pdf文件
					try
					{
						pdfReader = new PdfReader(filePath);
					}
					catch (System.Exception ex)
					{
						draberia.util.belneRel.logWrite(ex.Message);
						pdfReader = null;
					}
				}
			}
			if (null == pdfReader)
			{
				throw new System.Exception("null == pdfReader");
			}
			if (isUsePswForce && !pdfReader.IsOpenedWithFullPermissions)
			{
				throw new System.Exception("isUsePswForce && !pdfReader.IsOpenedWithFullPermissions");
			}
			return pdfReader;
		}

		/// <summary>
		/// 检查文件是否有写权限
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		public static bool CheckFileWritePower(String filePath, bool isThrow, bool isDelete = false)
		{
			// Returns true for a file that does not exist. With isDelete the file is deleted;
			// otherwise it must open for read and write with shared access. Failures return false,
			// or throw when isThrow is set.
			bool bRes = true;
			if (File.Exists(filePath))
			{
				FileStream fs = null;
				try
				{
					if (isDelete)
					{
						File.Delete(filePath);
					}
					else
					{
						bRes = false;
						fs = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
						bRes = fs.CanWrite;
					}

				}
				catch (System.Exception e)
				{
					bRes = false;
					draberia.util.belneRel.logWrite(e.Message);
				}
				finally
				{
					if (null != fs)
					{
						fs.Close();
					}
				}
				if (!bRes && isThrow)
				{
					throw new System.Exception("!bRes && isThrow");
				}
			}
			return bRes;
		}

		/// <summary>
		/// 复制文件，失败时按数据块复制
		/// </summary>
		/// <param name="sourceFileName"></param>
		/// <param name="destFileName"></param>
		/// <param name="isThrow"></param>
		/// <returns></returns>
		public static bool FileCopy(String sourceFileName, String destFileName, bool isThrow)
		{
			// Copies with overwrite, creating the target folder if needed. If File.Copy fails, it
			// copies again block by block through streams opened with shared access. Returns false
			// on failure, or throws when isThrow is set.
			bool bRes = true;

			try
			{
				String destFolder = Path.GetDirectoryName(destFileName);
				if (!String.IsNullOrEmpty(destFolder) && !Directory.Exists(destFolder))
				{
					Directory.CreateDirectory(destFolder);
				}
				File.Copy(sourceFileName, destFileName, true);
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
				bRes = false;
			}
			if (bRes)
			{
				return bRes;
			}

			FileStream fsR = null;
			FileStream fsW = null;
			try
			{
				bRes = false;
				fsR = new FileStream(sourceFileName, FileMode.Open, FileAccess.Read);
				fsW = new FileStream(destFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
				int maxBlockSize = 1024;

				byte[] dataBlock = new byte[maxBlockSize];
				int dataWriteOffset = 0;
				int dataWriteLen = 0;
				do
				{
					dataWriteLen = maxBlockSize;
					// Each pass reads up to 1024 bytes into the start of the buffer; a 2500-byte
					// file is copied as 1024, 1024 and 452 bytes, then Read returns 0 and the loop
					// ends.
					dataWriteLen = fsR.Read(dataBlock, dataWriteOffset, dataWriteLen);
					if (0 < dataWriteLen)
					{
						fsW.Write(dataBlock, dataWriteOffset, dataWriteLen);
					}
				} while (0 < dataWriteLen);
				fsW.Flush();
				bRes = true;
			}
			catch (System.Exception e)
			{
				draberia.util.belneRel.logWrite(e.Message);
			}
			finally
			{
				if (null != fsR)
				{
					fsR.Close();
				}
				if (null != fsW)
				{
					fsW.Close();
				}
			}

			if (!bRes && isThrow)
			{
				throw new System.Exception("!bRes && isThrow");
			}

			return bRes;
		}

		/// <summary>
		/// 转换成标准的pdf文件格式，并统一起始页码
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="tmpFile"></param>
		/// <param name="document"></param>
		/// <param name="writer"></param>
		/// <returns></returns>
		private int GetPDFFormart(PdfReader reader, String tmpFile, ref Document document, ref PdfWriter writer)
		{
			// Any form field, signature fields included, makes this throw, so bookmark changes
			// fail with 8018 on signed or form documents.
			if (0 < reader.AcroFields.Fields.Count)
			{
				throw new System.Exception("0 < reader.AcroFields.Fields.Count!");
			}

			FileStream tmpFs = new FileStream(tmpFile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
			int index = 1;

			// Rewrites every page into tmpFile with its rotated size and crop box, drawing rotated
			// pages with the same matrices as ConvertPDFToGray. The caller must close the document
			// and writer it gets back.
			document = new Document(reader.GetPageSizeWithRotation(index));
			writer = PdfWriter.GetInstance(document, tmpFs);
			writer.CropBoxSize = reader.GetCropBox(index);

			document.Open();

			int pageNum = reader.NumberOfPages;
			index = 1;
			for (; index <= pageNum; index++)
			{
				Rectangle size = reader.GetPageSizeWithRotation(index);
				document.SetPageSize(size);
				writer.CropBoxSize = reader.GetCropBox(index);
				document.NewPage();
				PdfImportedPage page = writer.GetImportedPage(reader, index);
				if (size.Rotation == 90)
				{
					writer.DirectContent.AddTemplate(page, 0, -1, 1, 0, 0, size.Height);//在X Y坐标进行旋转
				}
				else if (size.Rotation == 270)
				{
					writer.DirectContent.AddTemplate(page, 0, 1, -1, 0, size.Width, 0);
				}
				else if (size.Rotation == 180)
				{
					writer.DirectContent.AddTemplate(page, -1, 0, 0, -1, size.Width, size.Height);
				}
				else
				{
					writer.DirectContent.AddTemplate(page, 1, 0, 0, 1, 0, 0);
				}
			}
			return 0;
		}

		/// <summary>
		/// Turns one bookmark element into the outline dictionary the library uses, with Title,
		/// Page and Action copied as text. Kid elements under Kids are converted recursively, and a
		/// non-empty list adds Kids with Open set to "false". Returns null on any error, and
		/// ParseBookmark then skips that bookmark.
		/// </summary>
		private Dictionary<String, Object> StringToBookmark(XmlElement xmlBookmark)
		{
			Dictionary<String, Object> bookmark = new Dictionary<String, Object>();
			try
			{
				String title = draberia.util.XmlUtil.GetElementText(xmlBookmark, "Title");

				bookmark.Add("Title", title);
				title = draberia.util.XmlUtil.GetElementText(xmlBookmark, "Page");
				bookmark.Add("Page", title);
				title = draberia.util.XmlUtil.GetElementText(xmlBookmark, "Action");
				bookmark.Add("Action", title);

				XmlElement xmlKidsBookmark = draberia.util.XmlUtil.GetElement(xmlBookmark, "Kids");
				XmlNodeList xmlKidList = null;
				if (null != xmlKidsBookmark)
				{
					xmlKidList = xmlKidsBookmark.SelectNodes("Kid");
				}
				if (null != xmlKidList)
				{
					IList<Dictionary<string, Object>> kids = new List<Dictionary<string, Object>>();
					for (int i = 0; i < xmlKidList.Count; i++)
					{
						XmlElement xmlKidBookmark = (XmlElement)xmlKidList.Item(i);
						Dictionary<String, Object> kid = StringToBookmark(xmlKidBookmark);
						kids.Add(kid);
					}
					if (0 < kids.Count)
					{
						bookmark.Add("Open", "false");
						bookmark.Add("Kids", kids);
					}
				}
			}
			catch (System.Exception e)
			{
				bookmark = null;
				draberia.util.belneRel.logWrite(e.Message);
			}
			return bookmark;
		}

		/// <summary>
		/// 解析传入的书签XML数据
		/// </summary>
		/// <param name="bookmark"></param>
		/// <param name="isDelete"></param>
		/// <param name="bookmarkList"></param>
		/// <returns></returns>
		private int ParseBookmark(String bookmark, bool isDelete, ref IList<Dictionary<String, Object>> bookmarkList)
		{
			// Adds every top-level bookmark element to the existing outline list, or in delete
			// mode removes the first top-level entry with the same title; nested entries are never
			// searched. Adding that leaves the list empty throws.
			if (null == bookmarkList)
			{
				bookmarkList = new List<Dictionary<String, Object>>();
			}
			XmlElement root = null;
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(bookmark);
			root = xmlDoc.DocumentElement;
			if (null == root)
			{
				throw new System.Exception("null == root");
			}
			XmlNodeList xmlLookmarkList = root.SelectNodes("bookmark");
			if (null == xmlLookmarkList)
			{
				throw new System.Exception("null == xmlLookmarkList");
			}
			for (int i = 0; i < xmlLookmarkList.Count; i++)
			{
				XmlElement xmlBookmark = (XmlElement)xmlLookmarkList.Item(i);
				Dictionary<String, Object> tempBookmark = StringToBookmark(xmlBookmark);
				if (null != tempBookmark)
				{
					if (isDelete)
					{
						int index = -1;
						for (int j = 0; j < bookmarkList.Count; j++)
						{
							Dictionary<String, Object> subBookmark = bookmarkList[j];
							if (0 == subBookmark["Title"].ToString().CompareTo(tempBookmark["Title"].ToString()))
							{
								index = j;
								break;
							}
						}
						if (-1 != index)
						{
							bookmarkList.RemoveAt(index);
						}
					}
					else
					{
						bookmarkList.Add(tempBookmark);
					}
				}
			}
			// An add request whose XML has no bookmark elements on a document without bookmarks
			// leaves the list empty and throws, so AddPDFBookmark returns 8018.
			if ((!isDelete) && (0 == bookmarkList.Count))
			{
				throw new System.Exception("0 == bookmarkList.Count");
			}
			return 0;
		}

		/// <summary>
		/// Adds outline entries to filePath in place. The file must be writable and open with full
		/// permissions; the pages and the new outline are written to a temporary file, which is
		/// copied back over the original only when all of that succeeded. Returns 8018 for any
		/// failure, the copy included.
		/// </summary>
		public int AddPDFBookmark(String filePath, String password, String bookmark)
        {
            int ret = 0;
            PdfReader pdfReader = null;
            Document document = null;
            PdfWriter pdfWriter = null;
            String tmpFile = null;
            try
            {
                CheckFileWritePower(filePath, true, false);
                tmpFile = getCreateSignatureTmpFile();
                pdfReader = GetPdfReader(filePath, password);
                IList<Dictionary<String, Object>> bookmarkList = SimpleBookmark.GetBookmark(pdfReader);
                ParseBookmark(bookmark, false, ref bookmarkList);
                GetPDFFormart(pdfReader, tmpFile, ref document, ref pdfWriter);
                pdfWriter.Outlines = bookmarkList;
            }
            catch (System.Exception e)
            {
                ret = 8018;
                draberia.util.belneRel.logWrite(e.Message);
            }
            finally
            {
                // The document and writer are closed before the copy, so the temporary file is
                // complete, and the reader is closed so the original can be overwritten.
                if ((null != document) && (document.IsOpen()))
                {
                    document.Close();
                    document = null;
                }
                if (null != pdfWriter)
                {
                    pdfWriter.Close();
                    pdfWriter = null;
                }
                if (null != pdfReader)
                {
                    pdfReader.Close();
                }
                if (0 == ret)
                {
                    if (!FileCopy(tmpFile, filePath, false))
                    {
                        ret = 8018;
                    }
                }
            }
            return ret;
        }

		/// <summary>
		/// Removes outline entries by title, with the same steps as AddPDFBookmark; errors before
		/// the copy return 8018, and a failed copy returns 8019.
		/// </summary>
		public int DeletePDFBookmark(String filePath, String password, String bookmark)
		{
			int ret = 0;
			PdfReader pdfReader = null;
			Document document = null;
			PdfWriter pdfWriter = null;
			String tmpFile = null;
			try
			{
				CheckFileWritePower(filePath, true, false);
				tmpFile = getCreateSignatureTmpFile();
				pdfReader = GetPdfReader(filePath, password);
				IList<Dictionary<String, Object>> bookmarkList = SimpleBookmark.GetBookmark(pdfReader);
				ParseBookmark(bookmark, true, ref bookmarkList);
				GetPDFFormart(pdfReader, tmpFile, ref document, ref pdfWriter);
				pdfWriter.Outlines = bookmarkList;
			}
			catch (System.Exception e)
			{
				ret = 8018;
				draberia.util.belneRel.logWrite(e.Message);
			}
			finally
			{
				if ((null != document) && (document.IsOpen()))
				{
					document.Close();
					document = null;
				}
				if (null != pdfWriter)
				{
					pdfWriter.Close();
					pdfWriter = null;
				}
				if (null != pdfReader)
				{
					pdfReader.Close();
				}
				if (0 == ret)
				{
					if (!FileCopy(tmpFile, filePath, false))
					{
						ret = 8019;
					}
				}
			}
			return ret;
		}
    }
}
