/*
 * Three nested document types of EpDocShowCtl (PDF36, PDF37 and PDF39) implement AbstractDoc and
 * IPdf. Most of their members build client-side script text. They splice strings fetched by
 * numeric id from StringTable with the parent control's ID, ObjId, size, PDFTip and permission
 * flags. PDF36 also hosts the AxTZPDFViewer ActiveX control in a WinForms Form on the server to
 * read seal data or apply a signature, and PDF39 reaches a COM class by CLSID through late
 * binding. In each class, GetImgCnt depends on that class's GetImgStr, and the classes share no
 * state with each other.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI.WebControls;
using System.Windows.Forms;

namespace Alvorio.ZTB.WebControls
{
	public partial class EpDocShowCtl : WebControl
	{
		public partial class PDF36 : AbstractDoc, IPdf
		{
			/// <summary>
			/// Places two copies of parent.ObjId between three table strings; PDF37 and PDF39 start
			/// with the same leading id but use different middle and closing strings.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string SignEvent(EpDocShowCtl parent)
			{
				return StringTable.StringTable.GetString2(3521588) + parent.ObjId + StringTable.StringTable.GetString2(3628338) + parent.ObjId + StringTable.StringTable.GetString2(3805356);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string FunctionScript(EpDocShowCtl parent)
			{
				// Every line is prefixed with parent.ID and ended by AppendLine, so the output is
				// one line per fragment in this fixed order.
				StringBuilder script = new StringBuilder();
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3806096));
				// The non-empty check means an empty key always takes the else branch, and the
				// constructor sets the key to empty, so the two-line variant appears only if
				// sealLicenseKey is reassigned to the matching table string.
				if (!string.IsNullOrEmpty(sealLicenseKey) && sealLicenseKey == StringTable.StringTable.GetString2(11324))
				{
					script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3806266));
					script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4094316));
				}
				else
				{
					script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4094618));
				}
				// Ids 3514862 and 3515220 also appear in PDF37's FunctionScript, and 3515220 is
				// the last line in every FunctionScript here.
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3806752));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4094774));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3807692));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3807886));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3808036));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3808174));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4095020));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3514862));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3808464));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4095502));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4095658));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4095802));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3515220));
				return script.ToString();
			}

			/// <summary>
			/// Returns an empty builder; nothing is ever appended, in this class or in the other
			/// two.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public StringBuilder CreateJSObject()
			{
				return new StringBuilder();
			}

			/// <summary>
			/// Reads the file as text line by line and returns true at the first line that starts
			/// with the table marker. A missing file, a null path or a read error all yield false,
			/// and the finally block closes the reader before either return completes.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool HasSeal(string PDFPath)
			{
				bool result = false;
				StreamReader reader = null;
				try
				{
					reader = new StreamReader(PDFPath);
					string item;
					while ((item = reader.ReadLine()) != null)
					{
						if (item.StartsWith(StringTable.StringTable.GetString2(4095934)))
						{
							result = true;
							break;
						}
					}
					return result;
				}
				catch
				{
					return false;
				}
				finally
				{
					reader?.Close();
					reader = null;
				}
			}

			/// <summary>
			/// Neither idx nor strLicenseKey is read. The viewer is added to the form between
			/// BeginInit and EndInit so it has a container when initialization finishes, and any
			/// failure yields an empty string.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GetImgStr(int idx, string strLicenseKey)
			{
				AxTZPDFViewerLib.AxTZPDFViewer axTZPDFViewer = null;
				Form form = new Form();
				try
				{
					axTZPDFViewer = new AxTZPDFViewerLib.AxTZPDFViewer();
					axTZPDFViewer.BeginInit();
					form.Controls.Add(axTZPDFViewer);
					axTZPDFViewer.EndInit();
					return axTZPDFViewer.ReadSealInfoBase64();
				}
				catch (Exception)
				{
					return "";
				}
				finally
				{
					// Disposing releases the COM control and its host form even when the read throws.
					axTZPDFViewer?.Dispose();
					form.Dispose();
				}
			}

			/// <summary>
			/// An empty or failed read gives 0. Otherwise the count is the number of pieces after
			/// splitting on the table pattern, so a string with two matches gives 3, and a
			/// non-empty string with no match still gives 1.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public int GetImgCnt(string strLicenseKey)
			{
				string imgStr = GetImgStr(0, strLicenseKey);
				if (string.IsNullOrEmpty(imgStr))
				{
					return 0;
				}
				return Regex.Split(imgStr, StringTable.StringTable.GetString2(3522138)).Length;
			}

			/// <summary>
			/// Signs the PDF in the hosted viewer and returns true only if opening succeeds,
			/// signing succeeds and the signature count afterwards is above zero; any exception
			/// gives false.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool SignCheck(string pdfPath, string pin, string LicenseKey)
			{
				// The form is borderless, kept out of the taskbar and placed at (-12000, -12000)
				// with Manual start position so that Location is honored. Making it visible gives
				// the hosted control a live window while nothing shows on screen.
				Form form = new Form();
				form.FormBorderStyle = FormBorderStyle.None;
				form.AutoSize = true;
				form.Location = new Point(-12000, -12000);
				form.Visible = false;
				form.StartPosition = FormStartPosition.Manual;
				form.ShowInTaskbar = false;
				form.Visible = true;
				try
				{
					AxTZPDFViewerLib.AxTZPDFViewer axTZPDFViewer = new AxTZPDFViewerLib.AxTZPDFViewer();
					axTZPDFViewer.Location = new Point(0, 0);
					axTZPDFViewer.Name = StringTable.StringTable.GetString2(1923752);
					form.Controls.Add(axTZPDFViewer);
					// OpenFile gets an empty second argument, and a false result skips signing
					// entirely.
					if (axTZPDFViewer.OpenFile(pdfPath, ""))
					{
						// Signs using a table search string, the index 0 and the caller's pin.
						if (!axTZPDFViewer.AddSignatureFromSearchType(StringTable.StringTable.GetString2(3638962), 0, pin))
						{
							return false;
						}
						if (axTZPDFViewer.GetCurrentSignatureCount() > 0)
						{
							return true;
						}
						return false;
					}
					return false;
				}
				catch (Exception ex)
				{
					ex.StackTrace.ToString();
					return false;
				}
				finally
				{
					// Disposing the host form also disposes the viewer it contains.
					form.Dispose();
				}
			}

			/// <summary>
			/// Two entries keyed by table ids 3515466 and 3515498, with the second value empty;
			/// PDF37 uses the same keys with a different first value.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public Dictionary<string, string> T_PDFSignInfo()
			{
				return new Dictionary<string, string>
				{
					{
						StringTable.StringTable.GetString2(3515466),
						StringTable.StringTable.GetString2(3984894)
					},
					{
						StringTable.StringTable.GetString2(3515498),
						""
					}
				};
			}

			/// <summary>
			/// Returns an empty string whatever strLic is.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GetQZEndTime(string strLic)
			{
				return "";
			}

			/// <summary>
			/// Starting with an empty key selects the else branch of FunctionScript.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public PDF36()
			{
				this.sealLicenseKey = "";
			}
		}

		/// <summary>
		/// Not partial, and unlike PDF36 and PDF39 it defines no GetImgCnt here.
		/// </summary>
		public class PDF37 : AbstractDoc, IPdf
		{
			/// <summary>
			/// Holds the config value read by the last InitScript call; each call overwrites it.
			/// </summary>
			private string appSettingsValue;

			/// <summary>
			/// Interleaves table strings with ObjId, the width and height as Unit.ToString renders
			/// them (for example "100%" or "600px"), and PDFTip.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
			{
				return StringTable.StringTable.GetString2(3500268) + parent.ObjId + StringTable.StringTable.GetString2(3515512) + Width.ToString() + StringTable.StringTable.GetString2(3500424) + Height.ToString() + StringTable.StringTable.GetString2(3515640) + parent.PDFTip + StringTable.StringTable.GetString2(3748912);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string InitScript(EpDocShowCtl parent)
			{
				StringBuilder script = new StringBuilder();
				// Flags are embedded through bool.ToString, which yields "True" or "False" before
				// the final Replace passes run.
				script.Append(StringTable.StringTable.GetString2(3749258) + parent.CanOpenCloseFile.ToString() + StringTable.StringTable.GetString2(3515914));
				script.Append(StringTable.StringTable.GetString2(3515864) + parent.CanPrintFile.ToString() + StringTable.StringTable.GetString2(3515914));
				script.Append(StringTable.StringTable.GetString2(3515922) + parent.CanSignFile.ToString() + StringTable.StringTable.GetString2(3515914));
				// CanRemarkFile selects one of two fixed fragments instead of embedding its value.
				if (!parent.CanRemarkFile)
				{
					script.Append(StringTable.StringTable.GetString2(3516052));
				}
				else
				{
					script.Append(StringTable.StringTable.GetString2(3516114));
				}
				// The setting is read from configuration on every call; if it is absent or empty,
				// the three dependent fragments are left out.
				appSettingsValue = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1590006)];
				if (!string.IsNullOrEmpty(appSettingsValue))
				{
					script.Append(StringTable.StringTable.GetString2(3516174) + appSettingsValue + StringTable.StringTable.GetString2(3386400));
					script.Append(StringTable.StringTable.GetString2(3516216));
					script.Append(StringTable.StringTable.GetString2(3516268));
				}
				script.Append(StringTable.StringTable.GetString2(3816140));
				// Both Replace passes run over the whole assembled script, including flag and
				// config text, and the second pass sees the output of the first, so their order
				// matters.
				return script.ToString().Replace(StringTable.StringTable.GetString2(591690), StringTable.StringTable.GetString2(132)).Replace(StringTable.StringTable.GetString2(3501694), StringTable.StringTable.GetString2(3501708));
			}

			/// <summary>
			/// Sixteen lines, each prefixed with parent.ID; several fragment ids are shared with
			/// PDF36's list.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string FunctionScript(EpDocShowCtl parent)
			{
				StringBuilder script = new StringBuilder();
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3516366));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3758996));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3517028));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3517186));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4095980));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4096534));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3518646));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3518958));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3519116));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3759952));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3752870));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3519280));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3519458));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4096904));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3514862));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3515220));
				return script.ToString();
			}

			/// <summary>
			/// Returns a fixed table string; parent state plays no part.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string OpenScript()
			{
				return StringTable.StringTable.GetString2(3521342);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string CloseScript()
			{
				return StringTable.StringTable.GetString2(3521556);
			}

			/// <summary>
			/// Same shape as PDF36's SignEvent: a shared leading string, then ObjId twice with this
			/// class's own connectors.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string SignEvent(EpDocShowCtl parent)
			{
				return StringTable.StringTable.GetString2(3521588) + parent.ObjId + StringTable.StringTable.GetString2(3521664) + parent.ObjId + StringTable.StringTable.GetString2(3521806);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public StringBuilder CreateJSObject()
			{
				return new StringBuilder();
			}

			/// <summary>
			/// Always false; the path is never opened.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool HasSeal(string PDFPath)
			{
				return false;
			}

			/// <summary>
			/// Returns the same table string whatever the arguments are.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GetImgStr(int idx, string strLicenseKey)
			{
				return StringTable.StringTable.GetString2(81660);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public Dictionary<string, string> T_PDFSignInfo()
			{
				return new Dictionary<string, string>
				{
					{
						StringTable.StringTable.GetString2(3515466),
						StringTable.StringTable.GetString2(3522192)
					},
					{
						StringTable.StringTable.GetString2(3515498),
						""
					}
				};
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GetQZEndTime(string strLic)
			{
				return "";
			}

			/// <summary>
			/// Sets the config-value field to empty until InitScript assigns it.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public PDF37()
			{
				this.appSettingsValue = "";
			}
		}

		public partial class PDF39 : AbstractDoc, IPdf
		{
			/// <summary>
			/// Shares the leading string and the width-to-height connector with PDF37, but the
			/// other connectors are its own.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
			{
				return StringTable.StringTable.GetString2(3500268) + parent.ObjId + StringTable.StringTable.GetString2(4097090) + Width.ToString() + StringTable.StringTable.GetString2(3500424) + Height.ToString() + StringTable.StringTable.GetString2(4097218) + parent.PDFTip + StringTable.StringTable.GetString2(3515660);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string InitScript(EpDocShowCtl parent)
			{
				StringBuilder script = new StringBuilder();
				// CanOpenCloseFile feeds both of the first two settings. This class emits no
				// remark fragment and reads no configuration.
				script.Append(StringTable.StringTable.GetString2(4097496) + parent.CanOpenCloseFile.ToString() + StringTable.StringTable.GetString2(3515914));
				script.Append(StringTable.StringTable.GetString2(4097554) + parent.CanOpenCloseFile.ToString() + StringTable.StringTable.GetString2(3515914));
				script.Append(StringTable.StringTable.GetString2(4097612) + parent.CanPrintFile.ToString() + StringTable.StringTable.GetString2(3515914));
				script.Append(StringTable.StringTable.GetString2(4097670) + parent.CanSignFile.ToString() + StringTable.StringTable.GetString2(3515914));
				// The same two Replace passes as in PDF37, applied in the same order.
				return script.ToString().Replace(StringTable.StringTable.GetString2(591690), StringTable.StringTable.GetString2(132)).Replace(StringTable.StringTable.GetString2(3501694), StringTable.StringTable.GetString2(3501708));
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string OpenScript()
			{
				return StringTable.StringTable.GetString2(4097728);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string CloseScript()
			{
				return StringTable.StringTable.GetString2(3509030);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public string SignEvent(EpDocShowCtl parent)
			{
				return StringTable.StringTable.GetString2(3521588) + parent.ObjId + StringTable.StringTable.GetString2(4097768) + parent.ObjId + StringTable.StringTable.GetString2(4097950);
			}

			/// <summary>
			/// Seventeen lines, each prefixed with parent.ID; id 4095502 is shared with PDF36's
			/// list, and 3515220 again comes last.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override string FunctionScript(EpDocShowCtl parent)
			{
				StringBuilder script = new StringBuilder();
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4098052));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4098208));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4098394));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4098840));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4099006));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4099154));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4099366));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4099586));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4099752));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4099908));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4100052));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4095502));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4100214));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4100364));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4101162));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(4101988));
				script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3515220));
				return script.ToString();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public StringBuilder CreateJSObject()
			{
				return new StringBuilder();
			}

			/// <summary>
			/// Always returns false; nothing in the try block can throw or change the result.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool HasSeal(string PDFPath)
			{
				bool result = false;
				try
				{
					return result;
				}
				catch
				{
					return false;
				}
			}

			/// <summary>
			/// Resolves a COM type from a CLSID string, creates an instance and invokes a method
			/// named by a table string with no arguments through reflection. A creation failure, a
			/// missing member or a null result (which makes ToString throw) all give an empty
			/// string.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GetImgStr(int idx, string strLicenseKey)
			{
				try
				{
					object instance = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1592450))));
					return instance.GetType().InvokeMember(StringTable.StringTable.GetString2(4102186), BindingFlags.InvokeMethod, null, instance, null).ToString();
				}
				catch (Exception)
				{
					return "";
				}
			}

			/// <summary>
			/// Same counting as PDF36's GetImgCnt, but applied to the late-bound COM result.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public int GetImgCnt(string strLicenseKey)
			{
				string imgStr = GetImgStr(0, strLicenseKey);
				if (string.IsNullOrEmpty(imgStr))
				{
					return 0;
				}
				return Regex.Split(imgStr, StringTable.StringTable.GetString2(3522138)).Length;
			}
		}
	}
}
