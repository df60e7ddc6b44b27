/*
 * Merges externally produced signature data into the existing PDF at path d, with one private
 * method per signing back end: a signing assembly loaded by reflection, COM classes created from
 * CLSIDs, interop seal and timestamp libraries, and a batch-sign web service. Each method takes
 * the same pair, the PDF path and a list of signature strings, walks the list in order and reports
 * success as a bool. Several of them write the merged PDF back to d, so each entry works on the
 * file left by the one before. MergeSignaturesByType reads a type tag after '☆' in each entry and
 * sends the data before it to a matching back end, and MergeSignaturesWithConfig hands off to
 * BatchSignViaWebService when an app setting is present. Progress and errors go through RaiseLog,
 * and SignWithComObject keeps its COM object in the static FirstCache so later calls reuse it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows.Forms;
using XSServerSignatureLib;
using XSSignatureframework;
using XSTIMESTAMPSERVERLib;

namespace NorvoBex.WebControls
{
	public partial class PDFSignCombiner
	{
		/// <summary>
		/// Runs each entry through the signer type from EP_CSDPServerSignatureLib, calling its
		/// methods by name through reflection in a fixed order: clear merge data, LoadFile on d,
		/// SignatureInfoVersion, iAddMergeSignatureInfo with the entry, then iSaveFile. Each call
		/// must return a value whose string form is "0", and the first other value ends the method
		/// with false, so later entries are not processed. An empty list, a failed assembly load or
		/// a missing file all give false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool SignViaReflectionLoader(string d, List<string> list)
		{
			bool result = false;
			string signUtilDir;
			if (HttpContext.Current != null)
			{
				// Under ASP.NET the folder is the site's /SignUtil/ path mapped to disk; outside a
				// web request the application's startup folder is used instead.
				signUtilDir = HttpContext.Current.Server.MapPath("/SignUtil/");
			}
			else
			{
				signUtilDir = Application.StartupPath;
			}
			Assembly assembly = null;
			try
			{
				// The assembly is loaded by name, so it must be resolvable from the application's
				// probing paths; a load failure is logged and reported as false rather than
				// thrown.
				assembly = Assembly.Load("EP_CSDPServerSignatureLib");
			}
			catch (Exception ex)
			{
				this.RaiseLog(PDFSignCombiner.LogLevel.Error, "加载CSDP插件DLL失败：" + ex.Message);
				return false;
			}
			object signer = Activator.CreateInstance(assembly.GetType("EP_CSDPServerSignatureLib.EP_CSDPServerSignaturedotNetClass"));
			if (File.Exists(d))
			{
				foreach (string signatureInfo in list)
				{
					this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "添加数据签名列表：" + signatureInfo);
					// Clearing merge data before LoadFile means each entry starts from a fresh
					// load of d, not from data added for the previous entry.
					signer.GetType().InvokeMember("iRemoveMergeAllData", BindingFlags.InvokeMethod, null, signer, null);
					object callResult = signer.GetType().InvokeMember("LoadFile", BindingFlags.InvokeMethod, null, signer, new object[]
					{
						d
					});
					if (callResult.ToString() != "0")
					{
						return false;
					}
					callResult = signer.GetType().InvokeMember("SignatureInfoVersion", BindingFlags.InvokeMethod, null, signer, null);
					if (callResult.ToString() != "0")
					{
						return false;
					}
					callResult = signer.GetType().InvokeMember("iAddMergeSignatureInfo", BindingFlags.InvokeMethod, null, signer, new object[]
					{
						signatureInfo
					});
					// This checks the iAddMergeSignatureInfo return value.
					if (callResult.ToString() != "0")
					{
						return false;
					}
					callResult = signer.GetType().InvokeMember("iSaveFile", BindingFlags.InvokeMethod, null, signer, null);
					this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "调用iSaveFile返回值为：" + ((callResult != null) ? callResult.ToString() : null));
					if (callResult.ToString() != "0")
					{
						return false;
					}
					// result becomes true only after iSaveFile succeeds, so an empty list leaves
					// it false.
					result = true;
				}
				if (assembly != null)
				{
					assembly = null;
				}
				if (signer != null)
				{
					signer = null;
				}
				this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "CSDP使用完成，返回结果为" + result.ToString());
				return result;
			}
			this.RaiseLog(PDFSignCombiner.LogLevel.Error, "输入文件不存在");
			return false;
		}

		/// <summary>
		/// Every entry must have the form data☆tag, because index [1] is read without a check. Each
		/// tag test matches only the fully upper- or lower-case word, so "Cfca" matches neither.
		/// The CFCA test stands apart from the else-if chain below, so a CFCA entry is also checked
		/// against the later tags. result holds the outcome of the last entry that reached a back
		/// end, and entries with no recognized tag leave it unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool MergeSignaturesByType(string d, List<string> list)
		{
			bool result = false;
			foreach (string entry in list)
			{
				if (entry.Split(new char[]
				{
					'☆'
				})[1].Contains("CFCA") || entry.Split(new char[]
				{
					'☆'
				})[1].Contains("cfca"))
				{
					result = XSSignatureframework.SignatureOperation.MergeRealSignature(d, entry.Split(new char[]
					{
						'☆'
					})[0]);
				}
				if (entry.Split(new char[]
				{
					'☆'
				})[1].Contains("ZTSM") || entry.Split(new char[]
				{
					'☆'
				})[1].Contains("ztsm"))
				{
					// For ZTSM, the data parts of every entry in the list are joined, each
					// followed by a comma, into one MergeSign call. For example, "a☆ZTSM" and
					// "b☆X" give "a,b,". The object comes from PDFSignCombiner.InitForClassLib(d),
					// reached through reflection on the NorvoBex assembly.
					object combiner = null;
					try
					{
						string location = base.GetType().Assembly.Location;
						location = location.Substring(0, location.LastIndexOf("\\"));
						Type combinerType = Assembly.Load("NorvoBex").GetType("NorvoBex.WebControls.PDFSignCombiner");
						combiner = combinerType.GetMethod("InitForClassLib").Invoke(null, new object[]
						{
							d
						});
						string mergeData = "";
						foreach (string otherEntry in list)
						{
							mergeData = mergeData + otherEntry.Split(new char[]
							{
								'☆'
							})[0] + ",";
						}
						result = (bool)combiner.GetType().GetMethod("MergeSign").Invoke(combiner, new object[]
						{
							mergeData
						});
						// continue skips the remaining tag checks for this entry, but the finally
						// block still calls Dispose first.
						continue;
					}
					catch (Exception ex)
					{
						throw ex;
					}
					finally
					{
						// If InitForClassLib throws, combiner is still null here and Dispose lookup
						// throws NullReferenceException, replacing the original exception.
						combiner.GetType().GetMethod("Dispose").Invoke(combiner, null);
					}
				}
				if (entry.Split(new char[]
				{
					'☆'
				})[1].Contains("TZCA") || entry.Split(new char[]
				{
					'☆'
				})[1].Contains("tzca"))
				{
					// For TZCA, an empty data part leaves result unchanged. Otherwise result is
					// true only when InternalCmd returns 1 for the data and the path.
					if (entry.Split(new char[]
					{
						'☆'
					})[0].Length != 0)
					{
						if (PDFSignCombiner.InternalCmd(930188, 0, entry.Split(new char[]
						{
							'☆'
						})[0].ToString(), d, null) == 1)
						{
							result = true;
						}
						else
						{
							result = false;
						}
					}
				}
				else if (entry.Split(new char[]
				{
					'☆'
				})[1].Contains("AZTCA") || entry.Split(new char[]
				{
					'☆'
				})[1].Contains("aztca"))
				{
					result = PDFSignCombiner.PDFSerSign_AZT.MergeRealSignature(d, entry.Split(new char[]
					{
						'☆'
					})[0]);
				}
				else if (entry.Split(new char[]
				{
					'☆'
				})[1].Contains("CSDP") || entry.Split(new char[]
				{
					'☆'
				})[1].Contains("csdp"))
				{
					// CSDP runs the same LoadFile, SignatureInfoVersion, iAddMergeSignatureInfo
					// and iSaveFile sequence as SignViaReflectionLoader, but finds each method
					// with GetMethod. If the version or add step fails, iSaveFile is still called
					// before returning false. Any failure returns at once and skips the remaining
					// entries.
					string location2 = base.GetType().Assembly.Location;
					location2 = location2.Substring(0, location2.LastIndexOf("\\"));
					Type csdpSignerType = Assembly.Load("EP_CSDPServerSignatureLib").GetType("EP_CSDPServerSignatureLib.EP_CSDPServerSignaturedotNetClass");
					object signer = Activator.CreateInstance(csdpSignerType);
					csdpSignerType.GetMethod("iRemoveMergeAllData").Invoke(signer, null);
					MethodInfo loadFileMethod = csdpSignerType.GetMethod("LoadFile");
					object loadFileTarget = signer;
					// A string[] is held in an object[] variable through array covariance, and
					// Invoke takes it as the argument list.
					object[] args = new string[]
					{
						d
					};
					if (loadFileMethod.Invoke(loadFileTarget, args).ToString() != "0")
					{
						return false;
					}
					if (csdpSignerType.GetMethod("SignatureInfoVersion").Invoke(signer, null).ToString() != "0")
					{
						csdpSignerType.GetMethod("iSaveFile").Invoke(signer, null);
						return false;
					}
					MethodInfo addMergeMethod = csdpSignerType.GetMethod("iAddMergeSignatureInfo");
					object mergeTarget = signer;
					args = new string[]
					{
						entry.Split(new char[]
						{
							'☆'
						})[0]
					};
					if (addMergeMethod.Invoke(mergeTarget, args).ToString() != "0")
					{
						csdpSignerType.GetMethod("iSaveFile").Invoke(signer, null);
						return false;
					}
					if (csdpSignerType.GetMethod("iSaveFile").Invoke(signer, null).ToString() != "0")
					{
						return false;
					}
					result = true;
				}
				else
				{
					// Only TZWY is left to check here; an entry matching none of the tags is
					// skipped without changing result.
					if (!entry.Split(new char[]
					{
						'☆'
					})[1].Contains("TZWY") && !entry.Split(new char[]
					{
						'☆'
					})[1].Contains("tzwy"))
					{
						continue;
					}
					result = PDFSignCombiner.PDFSerSign_TZWY.MergeRealSignature(d, entry.Split(new char[]
					{
						'☆'
					})[0]);
				}
			}
			return result;
		}

		/// <summary>
		/// Creates the COM server-signature object from its CLSID and clears its merge data. Each
		/// entry of 1000 or more characters is written to its own file named d plus a running
		/// number plus ".ign" and registered with the object, and shorter entries are ignored. For
		/// d = "a.pdf", the first file is "a.pdf1.ign". Success means MergeFile(d, "") returns a
		/// value whose string is "0". The .ign files are not deleted here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool MergeLargeSignatureBlocks(string d, List<string> list)
		{
			ServerSignature serverSignature = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("2ED69946-70FA-465D-A261-35B220AF5D96"))) as ServerSignature;
			((IServerSignature)serverSignature).RemoveAll();
			int fileNumber = 0;
			foreach (string value in list)
			{
				if (value.Length >= 1000)
				{
					fileNumber++;
					// The counter is incremented before the name is built, so numbering starts at
					// 1 here, while MergeTimestampFile starts at 0.
					StreamWriter writer = new StreamWriter(d + fileNumber.ToString() + ".ign");
					writer.Write(value);
					writer.Flush();
					writer.Close();
					((IServerSignature)serverSignature).AddMergeDataFromFile(d + fileNumber.ToString() + ".ign");
				}
			}
			return ((IServerSignature)serverSignature).MergeFile(d, "").ToString() == "0";
		}

		/// <summary>
		/// Returns the outcome of the last entry, so one failed insert followed by a successful one
		/// reports true. A missing input file logs an error and gives false, and any exception is
		/// logged with its stack trace and thrown again.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool InsertXmlSignatures(string d, List<string> list)
		{
			bool result = false;
			try
			{
				if (!File.Exists(d))
				{
					this.RaiseLog(PDFSignCombiner.LogLevel.Error, "输入文件不存在");
					result = false;
				}
				else
				{
					foreach (string signatureXml in list)
					{
						this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "添加数据签名列表：" + signatureXml);
						// Each entry is written to a uniquely named PDF beside the input and then
						// copied over it on success. The temporary file is then deleted. A later
						// failure leaves the earlier copies in place.
						string tempPdfPath = Path.GetDirectoryName(d) + "\\" + Guid.NewGuid().ToString() + ".pdf";
						result = PDFSignCombiner.PDFSerSign4FJ.InsertXMLFromFileToFile(d, tempPdfPath, signatureXml);
						this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "CJCA合并返回值为:" + result.ToString());
						if (result)
						{
							File.Copy(tempPdfPath, d, true);
						}
						File.Delete(tempPdfPath);
					}
				}
			}
			catch (Exception ex)
			{
				this.RaiseLog(PDFSignCombiner.LogLevel.Error, "调用海峡方法异常error:" + ex.ToString() + "\n" + ex.StackTrace);
				throw ex;
			}
			return result;
		}

		/// <summary>
		/// For each seal string, loads it into a standard data object, sets the window's DisplayDPI
		/// from a value in its extra data, loads d, merges the seal and saves back over d. Each
		/// seal is therefore applied on top of the file saved for the previous one. Any exception
		/// returns false, and an empty list returns true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool MergeSealsIntoPdf(string d, List<string> list)
		{
			BicengPdfSealLib.CPdfDocument cpdfDocument = new BicengPdfSealLib.CPdfDocumentClass();
			BicengPdfLib.CPdfWnd cpdfWnd = new BicengPdfLib.CPdfWndClass();
			BCStandardDataLib.CStandardDataObject cstandardDataObject = new BCStandardDataLib.CStandardDataObjectClass();
			try
			{
				foreach (string seal in list)
				{
					string sealData = seal.ToString();
					((BCStandardDataLib.IStandardDataObject3)cstandardDataObject).LoadFrom(sealData);
					// 96 stays in place whenever reading the named extra-data value throws,
					// because that exception is swallowed.
					int displayDPI = 96;
					try
					{
						displayDPI = (int)((BCDataLib.IDataPersister)((BCStandardDataLib.IStandardDataObject3)cstandardDataObject).ExtraData).get_Value("触摸屏分辨率");
					}
					catch (Exception)
					{
					}
					((BicengPdfLib.IDocument)cpdfWnd).DisplayDPI = displayDPI;
					((BicengPdfLib.IDocument)cpdfWnd).Load(d);
					((BicengPdfSealLib.IPdfDocument)cpdfDocument).Document = cpdfWnd;
					((BicengPdfSealLib.IPdfDocument)cpdfDocument).MergeSeal(sealData);
					((BicengPdfLib.IDocument)cpdfWnd).SaveAs(d);
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Without the setting, each entry is passed whole, with no '☆' split, to
		/// PDFSerSign_TZWY.MergeRealSignature against d, and the last entry's result is returned.
		/// An empty list or a missing file gives false, and exceptions are logged and thrown again.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool MergeSignaturesWithConfig(string d, List<string> list)
		{
			bool result = false;
			// When this setting is non-empty, the web-service batch sign runs and its result
			// is returned. The local merge below is then skipped.
			if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["GM_USING_DOTNET"]))
			{
				return this.BatchSignViaWebService(d, list);
			}
			try
			{
				bool mergeResult;
				if (!File.Exists(d))
				{
					this.RaiseLog(PDFSignCombiner.LogLevel.Error, "输入文件不存在");
					mergeResult = false;
				}
				else
				{
					foreach (string signatureInfo in list)
					{
						this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "添加数据签名列表：" + signatureInfo);
						result = PDFSignCombiner.PDFSerSign_TZWY.MergeRealSignature(d, signatureInfo);
					}
					mergeResult = result;
				}
				return mergeResult;
			}
			catch (Exception ex)
			{
				this.RaiseLog(PDFSignCombiner.LogLevel.Error, "调用态正方法异常error:" + ex.ToString() + "\n" + ex.StackTrace);
				throw ex;
			}
		}

		/// <summary>
		/// Splits each entry on "☆" and sends every part to the TZGMBatchSign web service with a
		/// 600000 ms (ten-minute) timeout. d is read again before each call, so each part signs the
		/// output of the previous one. When the reply's error code is "0", its base64 PDF bytes
		/// replace d. result reflects the last part, an empty list gives false, and an exception
		/// outside the marker branch is logged and stops the remaining parts.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool BatchSignViaWebService(string d, List<string> list)
		{
			bool result = false;
			try
			{
				foreach (string entry in list)
				{
					string[] parts = entry.Split(new string[]
					{
						"☆"
					}, StringSplitOptions.None);
					for (int i = 0; i < parts.Length; i++)
					{
						this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "获取到PDF域签名信息：" + parts[i]);
						// A new service client is created for each part, and each one gets the
						// long timeout.
						NorvoBex.TZWY_WebReference.TZGMBatchSign tzgmbatchSign = new NorvoBex.TZWY_WebReference.TZGMBatchSign();
						tzgmbatchSign.Timeout = 600000;
						if (parts[i].Contains("@#差分#@"))
						{
							try
							{
								PDFSignCombiner.TZSigInfo tzsigInfo = null;
								// In the marker branch the part is split on '★' into hash and sign
								// value for DifferenceFileSignMerge. Any error here, including a
								// part with no '★', sets result false and moves to the next part
								// without logging.
								string[] diffParts = parts[i].Split(new char[]
								{
									'★'
								});
								string hash = diffParts[0];
								string signValue = diffParts[1];
								byte[] sourcePDFBytes = PDFSignCombiner.TZRead(d);
								tzsigInfo = new PDFSignCombiner.TZSigInfo(tzgmbatchSign.DifferenceFileSignMerge(sourcePDFBytes, hash, signValue));
								// Any error code other than "0", compared after lowercasing,
								// counts as failure and leaves d untouched.
								if (tzsigInfo.getErrcode().ToLower().CompareTo("0") != 0)
								{
									result = false;
								}
								else
								{
									byte[] buffer = Convert.FromBase64String(tzsigInfo.getPdfbytes());
									// FileMode.Create truncates d, so the decoded bytes fully
									// replace the PDF.
									FileStream pdfStream = new FileStream(d, FileMode.Create);
									if (pdfStream != null)
									{
										pdfStream.Write(buffer, 0, buffer.Length);
										pdfStream.Close();
									}
									result = true;
								}
								continue;
							}
							catch (Exception)
							{
								result = false;
								continue;
							}
						}
						byte[] sourcePDFBytes2 = PDFSignCombiner.TZRead(d);
						this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "完成读入源PDF数据");
						string xmlStr = tzgmbatchSign.SameFileSignMerge(sourcePDFBytes2, parts[i]);
						this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "调用PDF插入签章方法");
						PDFSignCombiner.TZSigInfo tzsigInfo2 = new PDFSignCombiner.TZSigInfo(xmlStr);
						this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "解析返回串：" + ((tzsigInfo2 != null) ? tzsigInfo2.ToString() : null));
						if (tzsigInfo2.getErrcode().ToLower().CompareTo("0") != 0)
						{
							result = false;
						}
						else
						{
							byte[] buffer2 = Convert.FromBase64String(tzsigInfo2.getPdfbytes());
							FileStream pdfStream2 = new FileStream(d, FileMode.Create);
							this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "读取文件");
							if (pdfStream2 != null)
							{
								pdfStream2.Write(buffer2, 0, buffer2.Length);
								pdfStream2.Close();
								this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "写入文件成功");
								result = true;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.RaiseLog(PDFSignCombiner.LogLevel.Error, "调用态正方法异常error:" + ex.ToString() + "\n" + ex.StackTrace);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Reads the whole file into one array sized from the stream length. A missing file raises
		/// FileNotFoundException, which is an IOException, so it is written to the console and null
		/// is returned. Other exception types reach the caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static byte[] TZRead(string filePath)
		{
			byte[] contents = null;
			try
			{
				FileStream stream = new FileStream(filePath, FileMode.Open);
				if (stream != null)
				{
					long length = stream.Length;
					contents = new byte[length];
					stream.Seek(0L, SeekOrigin.Begin);
					stream.Read(contents, 0, (int)length);
					stream.Close();
					return contents;
				}
			}
			catch (IOException ex)
			{
				Console.WriteLine(ex.ToString());
				contents = null;
			}
			return null;
		}

		/// <summary>
		/// Creates the COM object from its CLSID only when FirstCache is null and keeps it there.
		/// It is shared by all instances and later calls. add_MergeSign_to_PDF(entry, d, "") is
		/// called late-bound for each entry, and the last call's bool is returned. An empty list or
		/// any exception gives false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool SignWithComObject(string d, List<string> list)
		{
			bool result;
			try
			{
				this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "开始调用杭州数安时代插件:");
				if (PDFSignCombiner.FirstCache == null)
				{
					PDFSignCombiner.FirstCache = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("48C7910A-9D90-4BA7-952E-8E9E5F3ED11C")));
				}
				bool merged = false;
				foreach (string signatureInfo in list)
				{
					this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "添加数据签名列表：" + signatureInfo);
					merged = (bool)PDFSignCombiner.FirstCache.GetType().InvokeMember("add_MergeSign_to_PDF", BindingFlags.InvokeMethod, null, PDFSignCombiner.FirstCache, new object[]
					{
						signatureInfo,
						d,
						""
					});
					this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "杭州数安返回结果:" + merged.ToString());
				}
				result = merged;
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Works like MergeLargeSignatureBlocks but with the timestamp COM class: entries of 1000
		/// or more characters go to files numbered from 0, so "a.pdf0.ign" comes first, and each is
		/// registered with AddMergeData. OpenFile(d, "") is then tried up to five times, giving
		/// true on the first 0 and false if all five attempts return anything else.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool MergeTimestampFile(string d, List<string> list)
		{
			ITimeStamp timeStampClass = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("9E96683D-A882-44B2-8631-717533B6FB28"))) as ITimeStamp;
			((IITimeStamp)timeStampClass).RemoveAll();
			int fileNumber = 0;
			foreach (string value in list)
			{
				if (value.Length >= 1000)
				{
					StreamWriter writer = new StreamWriter(d + fileNumber.ToString() + ".ign");
					writer.Write(value);
					writer.Flush();
					writer.Close();
					((IITimeStamp)timeStampClass).AddMergeData(d + fileNumber.ToString() + ".ign");
					fileNumber++;
				}
			}
			for (int i = 0; i < 5; i++)
			{
				if (((IITimeStamp)timeStampClass).OpenFile(d, "") == 0)
				{
					return true;
				}
			}
			return false;
		}
	}
}
