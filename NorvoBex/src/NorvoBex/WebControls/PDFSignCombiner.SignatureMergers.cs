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
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool SignViaReflectionLoader(string d, List<string> list)
		{
			bool result = false;
			string text;
			if (HttpContext.Current != null)
			{
				text = HttpContext.Current.Server.MapPath("/SignUtil/");
			}
			else
			{
				text = Application.StartupPath;
			}
			Assembly assembly = null;
			try
			{
				assembly = Assembly.Load("EP_CSDPServerSignatureLib");
			}
			catch (Exception ex)
			{
				this.RaiseLog(PDFSignCombiner.LogLevel.Error, "加载CSDP插件DLL失败：" + ex.Message);
				return false;
			}
			// The plugin class is created before the input file is checked, so a missing file
			// still loads and instantiates it.
			object obj = Activator.CreateInstance(assembly.GetType("EP_CSDPServerSignatureLib.EP_CSDPServerSignaturedotNetClass"));
			if (File.Exists(d))
			{
				foreach (string text2 in list)
				{
					this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "添加数据签名列表：" + text2);
					// Merge data is cleared and the file reloaded on every pass, so each list
					// entry is applied alone to the file as left by the previous pass.
					obj.GetType().InvokeMember("iRemoveMergeAllData", BindingFlags.InvokeMethod, null, obj, null);
					object obj2 = obj.GetType().InvokeMember("LoadFile", BindingFlags.InvokeMethod, null, obj, new object[]
					{
						d
					});
					if (obj2.ToString() != "0")
					{
						return false;
					}
					obj2 = obj.GetType().InvokeMember("SignatureInfoVersion", BindingFlags.InvokeMethod, null, obj, null);
					if (obj2.ToString() != "0")
					{
						return false;
					}
					obj2 = obj.GetType().InvokeMember("iAddMergeSignatureInfo", BindingFlags.InvokeMethod, null, obj, new object[]
					{
						text2
					});
					// This checks the iAddMergeSignatureInfo return value.
					if (obj2.ToString() != "0")
					{
						return false;
					}
					obj2 = obj.GetType().InvokeMember("iSaveFile", BindingFlags.InvokeMethod, null, obj, null);
					this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "调用iSaveFile返回值为：" + ((obj2 != null) ? obj2.ToString() : null));
					if (obj2.ToString() != "0")
					{
						return false;
					}
					// The result is true only if every entry saved with "0"; the first non-"0"
					// step returns false at once.
					result = true;
				}
				if (assembly != null)
				{
					assembly = null;
				}
				if (obj != null)
				{
					obj = null;
				}
				this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "CSDP使用完成，返回结果为" + result.ToString());
				return result;
			}
			this.RaiseLog(PDFSignCombiner.LogLevel.Error, "输入文件不存在");
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool MergeSignaturesByType(string d, List<string> list)
		{
			bool result = false;
			// The result reflects only the last entry that matched a vendor. Earlier outcomes are
			// overwritten, and entries matching no vendor leave it unchanged.
			foreach (string text in list)
			{
				// Each entry has the form "data☆vendor". Index 1 must exist, or Split throws
				// IndexOutOfRangeException. The vendor is matched by substring in upper or lower
				// case only, so mixed case matches nothing.
				if (text.Split(new char[]
				{
					'☆'
				})[1].Contains("CFCA") || text.Split(new char[]
				{
					'☆'
				})[1].Contains("cfca"))
				{
					result = XSSignatureframework.SignatureOperation.MergeRealSignature(d, text.Split(new char[]
					{
						'☆'
					})[0]);
				}
				if (text.Split(new char[]
				{
					'☆'
				})[1].Contains("ZTSM") || text.Split(new char[]
				{
					'☆'
				})[1].Contains("ztsm"))
				{
					object obj = null;
					try
					{
						string location = base.GetType().Assembly.Location;
						location = location.Substring(0, location.LastIndexOf("\\"));
						Type type = Assembly.Load("NorvoBex").GetType("NorvoBex.WebControls.PDFSignCombiner");
						obj = type.GetMethod("InitForClassLib").Invoke(null, new object[]
						{
							d
						});
						string text2 = "";
						// Every entry's data part is joined with a trailing comma, for example
						// "a,b,", and merged in one call. The continue skips the remaining vendor
						// checks for this entry, but later ZTSM entries trigger the whole-list
						// merge again.
						foreach (string text3 in list)
						{
							text2 = text2 + text3.Split(new char[]
							{
								'☆'
							})[0] + ",";
						}
						result = (bool)obj.GetType().GetMethod("MergeSign").Invoke(obj, new object[]
						{
							text2
						});
						continue;
					}
					catch (Exception ex)
					{
						throw ex;
					}
					finally
					{
						// If InitForClassLib throws, obj is still null here and Dispose lookup
						// throws NullReferenceException, replacing the original exception.
						obj.GetType().GetMethod("Dispose").Invoke(obj, null);
					}
				}
				// This chain starts a new if, so an entry matching CFCA is still tested against
				// TZCA, AZTCA, CSDP and TZWY.
				if (text.Split(new char[]
				{
					'☆'
				})[1].Contains("TZCA") || text.Split(new char[]
				{
					'☆'
				})[1].Contains("tzca"))
				{
					// An empty data part is skipped and the previous result is kept.
					if (text.Split(new char[]
					{
						'☆'
					})[0].Length != 0)
					{
						// A return of 1 means success. Any other value counts as failure.
						if (PDFSignCombiner.InternalCmd(930188, 0, text.Split(new char[]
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
				else if (text.Split(new char[]
				{
					'☆'
				})[1].Contains("AZTCA") || text.Split(new char[]
				{
					'☆'
				})[1].Contains("aztca"))
				{
					result = PDFSignCombiner.PDFSerSign_AZT.MergeRealSignature(d, text.Split(new char[]
					{
						'☆'
					})[0]);
				}
				else if (text.Split(new char[]
				{
					'☆'
				})[1].Contains("CSDP") || text.Split(new char[]
				{
					'☆'
				})[1].Contains("csdp"))
				{
					string location2 = base.GetType().Assembly.Location;
					location2 = location2.Substring(0, location2.LastIndexOf("\\"));
					Type type2 = Assembly.Load("EP_CSDPServerSignatureLib").GetType("EP_CSDPServerSignatureLib.EP_CSDPServerSignaturedotNetClass");
					object obj = Activator.CreateInstance(type2);
					type2.GetMethod("iRemoveMergeAllData").Invoke(obj, null);
					MethodInfo method = type2.GetMethod("LoadFile");
					object obj2 = obj;
					object[] array = new string[]
					{
						d
					};
					// A failed load returns false for the whole method without processing
					// remaining entries.
					if (method.Invoke(obj2, array).ToString() != "0")
					{
						return false;
					}
					// On later failures iSaveFile is still called before returning false, whereas
					// a failed LoadFile returns without saving.
					if (type2.GetMethod("SignatureInfoVersion").Invoke(obj, null).ToString() != "0")
					{
						type2.GetMethod("iSaveFile").Invoke(obj, null);
						return false;
					}
					MethodInfo method2 = type2.GetMethod("iAddMergeSignatureInfo");
					object obj3 = obj;
					array = new string[]
					{
						text.Split(new char[]
						{
							'☆'
						})[0]
					};
					if (method2.Invoke(obj3, array).ToString() != "0")
					{
						type2.GetMethod("iSaveFile").Invoke(obj, null);
						return false;
					}
					if (type2.GetMethod("iSaveFile").Invoke(obj, null).ToString() != "0")
					{
						return false;
					}
					result = true;
				}
				else
				{
					// Entries naming no known vendor are skipped.
					if (!text.Split(new char[]
					{
						'☆'
					})[1].Contains("TZWY") && !text.Split(new char[]
					{
						'☆'
					})[1].Contains("tzwy"))
					{
						continue;
					}
					result = PDFSignCombiner.PDFSerSign_TZWY.MergeRealSignature(d, text.Split(new char[]
					{
						'☆'
					})[0]);
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool MergeLargeSignatureBlocks(string d, List<string> list)
		{
			// Only entries at least 1000 characters long are merged. Each is written to
			// "<d><n>.ign" with n starting at 1. For example, d "a.pdf" gives "a.pdf1.ign". The
			// files are left on disk.
			ServerSignature serverSignature = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("2ED69946-70FA-465D-A261-35B220AF5D96"))) as ServerSignature;
			((IServerSignature)serverSignature).RemoveAll();
			int num = 0;
			foreach (string value in list)
			{
				if (value.Length >= 1000)
				{
					num++;
					StreamWriter streamWriter = new StreamWriter(d + num.ToString() + ".ign");
					streamWriter.Write(value);
					streamWriter.Flush();
					streamWriter.Close();
					((IServerSignature)serverSignature).AddMergeDataFromFile(d + num.ToString() + ".ign");
				}
			}
			// "0" from MergeFile means success. With no qualifying entries, MergeFile still runs
			// on an empty merge set.
			return ((IServerSignature)serverSignature).MergeFile(d, "").ToString() == "0";
		}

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
					foreach (string text in list)
					{
						this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "添加数据签名列表：" + text);
						// Each entry is written to a uniquely named PDF beside the input and then
						// copied over it on success. The temporary file is then deleted. A later
						// failure leaves the earlier copies in place.
						string text3 = Path.GetDirectoryName(d) + "\\" + Guid.NewGuid().ToString() + ".pdf";
						result = PDFSignCombiner.PDFSerSign4FJ.InsertXMLFromFileToFile(d, text3, text);
						this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "CJCA合并返回值为:" + result.ToString());
						if (result)
						{
							File.Copy(text3, d, true);
						}
						File.Delete(text3);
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool MergeSealsIntoPdf(string d, List<string> list)
		{
			BicengPdfSealLib.CPdfDocument cpdfDocument = new BicengPdfSealLib.CPdfDocumentClass();
			BicengPdfLib.CPdfWnd cpdfWnd = new BicengPdfLib.CPdfWndClass();
			BCStandardDataLib.CStandardDataObject cstandardDataObject = new BCStandardDataLib.CStandardDataObjectClass();
			try
			{
				foreach (string text in list)
				{
					string text2 = text.ToString();
					((BCStandardDataLib.IStandardDataObject3)cstandardDataObject).LoadFrom(text2);
					// 96 is used whenever the seal data lacks a readable resolution value; any
					// exception while reading it is ignored.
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
					((BicengPdfSealLib.IPdfDocument)cpdfDocument).MergeSeal(text2);
					((BicengPdfLib.IDocument)cpdfWnd).SaveAs(d);
				}
			}
			catch (Exception)
			{
				// Any failure returns false, even though earlier seals may already be saved into
				// d.
				return false;
			}
			return true;
		}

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
				bool result2;
				if (!File.Exists(d))
				{
					this.RaiseLog(PDFSignCombiner.LogLevel.Error, "输入文件不存在");
					result2 = false;
				}
				else
				{
					foreach (string text in list)
					{
						this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "添加数据签名列表：" + text);
						// Only the last entry's result is returned.
						result = PDFSignCombiner.PDFSerSign_TZWY.MergeRealSignature(d, text);
					}
					result2 = result;
				}
				return result2;
			}
			catch (Exception ex)
			{
				this.RaiseLog(PDFSignCombiner.LogLevel.Error, "调用态正方法异常error:" + ex.ToString() + "\n" + ex.StackTrace);
				throw ex;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool BatchSignViaWebService(string d, List<string> list)
		{
			bool result = false;
			try
			{
				foreach (string text in list)
				{
					// Entries are split on "☆" and every part is sent as its own signing request,
					// including a vendor part if present.
					string[] array = text.Split(new string[]
					{
						"☆"
					}, StringSplitOptions.None);
					for (int i = 0; i < array.Length; i++)
					{
						this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "获取到PDF域签名信息：" + array[i]);
						NorvoBex.TZWY_WebReference.TZGMBatchSign tzgmbatchSign = new NorvoBex.TZWY_WebReference.TZGMBatchSign();
						// The timeout is in milliseconds, so 600000 allows ten minutes per
						// request.
						tzgmbatchSign.Timeout = 600000;
						// Parts marked "@#差分#@" are split on "★" into two fields for a difference
						// merge. A part without "★" throws, and that part counts as a failure.
						if (array[i].Contains("@#差分#@"))
						{
							try
							{
								PDFSignCombiner.TZSigInfo tzsigInfo = null;
								string[] array2 = array[i].Split(new char[]
								{
									'★'
								});
								string text2 = array2[0];
								string text3 = array2[1];
								byte[] sourcePDFBytes = PDFSignCombiner.TZRead(d);
								tzsigInfo = new PDFSignCombiner.TZSigInfo(tzgmbatchSign.DifferenceFileSignMerge(sourcePDFBytes, text2, text3));
								if (tzsigInfo.getErrcode().ToLower().CompareTo("0") != 0)
								{
									result = false;
								}
								else
								{
									byte[] buffer = Convert.FromBase64String(tzsigInfo.getPdfbytes());
									// FileMode.Create truncates d before writing, so the returned
									// Base64 PDF replaces the input entirely.
									FileStream fileStream = new FileStream(d, FileMode.Create);
									if (fileStream != null)
									{
										fileStream.Write(buffer, 0, buffer.Length);
										fileStream.Close();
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
						string xmlStr = tzgmbatchSign.SameFileSignMerge(sourcePDFBytes2, array[i]);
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
							FileStream fileStream2 = new FileStream(d, FileMode.Create);
							this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "读取文件");
							if (fileStream2 != null)
							{
								fileStream2.Write(buffer2, 0, buffer2.Length);
								fileStream2.Close();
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static byte[] TZRead(string filePath)
		{
			byte[] array = null;
			try
			{
				FileStream fileStream = new FileStream(filePath, FileMode.Open);
				if (fileStream != null)
				{
					long length = fileStream.Length;
					array = new byte[length];
					fileStream.Seek(0L, SeekOrigin.Begin);
					// A single Read call is not guaranteed to fill the array. Files over
					// int.MaxValue bytes overflow the cast.
					fileStream.Read(array, 0, (int)length);
					fileStream.Close();
					return array;
				}
			}
			catch (IOException ex)
			{
				Console.WriteLine(ex.ToString());
				array = null;
			}
			// Null is returned on IOException; other exceptions propagate.
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool SignWithComObject(string d, List<string> list)
		{
			bool result;
			try
			{
				this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "开始调用杭州数安时代插件:");
				// The COM object is cached in a static field and shared by all instances and
				// requests after first creation.
				if (PDFSignCombiner.FirstCache == null)
				{
					PDFSignCombiner.FirstCache = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("48C7910A-9D90-4BA7-952E-8E9E5F3ED11C")));
				}
				bool flag = false;
				foreach (string text in list)
				{
					this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "添加数据签名列表：" + text);
					flag = (bool)PDFSignCombiner.FirstCache.GetType().InvokeMember("add_MergeSign_to_PDF", BindingFlags.InvokeMethod, null, PDFSignCombiner.FirstCache, new object[]
					{
						text,
						d,
						""
					});
					this.RaiseLog(PDFSignCombiner.LogLevel.Debug, "杭州数安返回结果:" + flag.ToString());
				}
				result = flag;
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool MergeTimestampFile(string d, List<string> list)
		{
			ITimeStamp timeStampClass = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("9E96683D-A882-44B2-8631-717533B6FB28"))) as ITimeStamp;
			((IITimeStamp)timeStampClass).RemoveAll();
			int num = 0;
			foreach (string value in list)
			{
				if (value.Length >= 1000)
				{
					// Unlike the signature merge, numbering here starts at 0, so the first file is
					// "<d>0.ign".
					StreamWriter streamWriter = new StreamWriter(d + num.ToString() + ".ign");
					streamWriter.Write(value);
					streamWriter.Flush();
					streamWriter.Close();
					((IITimeStamp)timeStampClass).AddMergeData(d + num.ToString() + ".ign");
					num++;
				}
			}
			// Opening is tried up to five times in a row with no delay; 0 means success.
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
