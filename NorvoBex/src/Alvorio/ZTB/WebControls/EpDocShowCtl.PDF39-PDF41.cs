/*
 * Three nested PDF viewer variants of EpDocShowCtl, PDF39, PDF40 and PDF41, each plug a different
 * signing component into the shared AbstractDoc/IPdf contract. PDF40 and PDF41 build client-side
 * JavaScript as strings: CreateObjScript writes the object tag, InitScript sets toolbar properties
 * from the parent control's permission flags, Open/CloseScript trigger buttons, and FunctionScript
 * and SignEvent wire events to the embedded object. The generated scripts address the embedded
 * control by a fixed page name, so they only work once the object is on the page. Server-side
 * helpers check signatures or count seals by hosting a COM/ActiveX component, scanning the file's
 * text, or running a PDF library.
 */
using log4net;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Windows.Forms;

namespace Alvorio.ZTB.WebControls;

public partial class EpDocShowCtl : WebControl
{
	public partial class PDF39 : AbstractDoc, IPdf
	{
		/// <summary>
		/// Creates the COM component late-bound from its CLSID and calls V_PDFVerifySign by name
		/// with the path, the pin and two fixed arguments. Only a return value of exactly 0 counts
		/// as success. An unregistered component, a failing call or a non-int result all land in
		/// the catch and give false.
		/// </summary>
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool SignCheck(string pdfPath, string pin, string LicenseKey)
		{
			try
			{
				object comObj = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("{D6611389-C807-453E-A9CE-87E95112AB10}")));
				return (int)comObj.GetType().InvokeMember("V_PDFVerifySign", BindingFlags.InvokeMethod, null, comObj, new object[4] { pdfPath, pin, 1, "2" }) == 0;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Each call builds a new dictionary with the same two keys and fixed values, so a caller
		/// can change its copy without affecting other callers.
		/// </summary>
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Dictionary<string, string> T_PDFSignInfo()
		{
			return new Dictionary<string, string>
			{
				{ "T_PDFFileType", "2" },
				{ "T_PDFPrintType", "3" }
			};
		}

		/// <summary>
		/// Returns an empty string whatever strLic holds.
		/// </summary>
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetQZEndTime(string strLic)
		{
			return "";
		}
	}

	public class PDF40 : AbstractDoc, IPdf
	{
		/// <summary>
		/// Each \\\" in this C# literal becomes \" inside the JavaScript string and a plain quote
		/// in the written HTML. With ObjId "doc1" and a Width of 100% this writes id="doc1"
		/// width="100%". Unit.ToString supplies the unit suffix, such as "600px". PDFTip is
		/// inserted as the V_CurrPage param value.
		/// </summary>
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
		{
			return "document.write(\"<object classid=\\\"clsid:6DF05FE2-3EBB-42FD-9CB4-C90A0446CB91\\\" id=\\\"" + parent.ObjId + "\\\" width=\\\"" + Width.ToString() + "\\\" height=\\\"" + Height.ToString() + "\\\">\");document.write(\"---<param name=\\\"V_CurrPage\\\" value=\\\"" + parent.PDFTip + "\\\">---\");document.write(\"</object>\");";
		}

		/// <summary>
		/// The script reads document.all.JG_CTL, so the object tag must already be in the page. Any
		/// script error is caught on the client and shown with alert rather than stopping the page.
		/// </summary>
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string InitScript(EpDocShowCtl parent)
		{
			StringBuilder script = new StringBuilder();
			script.Append("try{");
			script.Append("var docObj=document.all.JG_CTL;");
			// RegisterKey is the only value appended from outside, so it is the only place where
			// the "peofile::" and "@V_OpenUrl" tokens rewritten at the end can appear.
			script.Append("docObj.V_RegisterKey=\"" + parent.RegisterKey + "\";");
			// The boolean flags are written as the JavaScript literals "true"/"false".
			script.Append("docObj.V_ShowLookButton = " + (parent.CanOpenCloseFile ? "true" : "false") + ";");
			script.Append("docObj.V_ShowSignButton = " + (parent.CanOpenCloseFile ? "true" : "false") + ";");
			// The verify and close buttons are shown regardless of the parent's permission flags.
			script.Append("docObj.V_ShowVerifyButton = true;");
			script.Append("docObj.V_ShowPrintButton = " + (parent.CanPrintFile ? "true" : "false") + ";");
			script.Append("docObj.V_ShowSearSealButton = " + (parent.CanSignFile ? "true" : "false") + ";");
			script.Append("docObj.V_ShowPDFSearSealButton = " + (parent.CanSignFile ? "true" : "false") + ";");
			script.Append("docObj.V_ShowOpenButton = " + (parent.CanSignFile ? "true" : "false") + ";");
			script.Append("docObj.V_ShowCloseButton = true;");
			script.Append("docObj.V_ShowHandSignButton = " + (parent.CanHandSignFile ? "true" : "false") + ";");
			script.Append("docObj.V_ShowRemarkButton = " + (parent.CanRemarkFile ? "true" : "false") + ";");
			script.Append("docObj.V_ShowNextPageButton = " + (parent.CanRemarkFile ? "true" : "false") + ";");
			script.Append("docObj.V_ShowPrevPageButton = " + (parent.CanRemarkFile ? "true" : "false") + ";");
			script.Append("docObj.V_ShowTransButton = " + (parent.CanRemarkFile ? "true" : "false") + ";");
			script.Append("docObj.V_ShowSaveAsOfficeButton = " + (parent.CanRemarkFile ? "true" : "false") + ";");
			script.Append("}catch(err){alert(err.message);}");
			return script.ToString().Replace("peofile::", "http://").Replace("@V_OpenUrl", "");
		}

		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string OpenScript()
		{
			// Clicks the embedded control's open button by script. Like CloseScript, this relies
			// on a control with the name JG_CTL existing on the page.
			return "var docObj=document.all.JG_CTL;docObj.V_OpenButtonClick();";
		}

		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string CloseScript()
		{
			return "var docObj=document.all.JG_CTL;docObj.V_CloseButtonClick();";
		}

		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string SignEvent(EpDocShowCtl parent)
		{
			// Emits an "object::event" handler function named after ObjId that forwards the
			// OnSealAdd count to the control's V_SealAdd method.
			return "function " + parent.ObjId + "::OnSealAdd(num)\r\n{\r\n" + parent.ObjId + ".V_SealAdd(num);\r\n}\r\n";
		}

		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string FunctionScript(EpDocShowCtl parent)
		{
			StringBuilder script = new StringBuilder();
			// Each emitted line calls Attributes.Add on parent.ID with an event name and a handler
			// string. Names such as num, result and errcode in the handlers must exist wherever
			// the text is executed. The last two handlers call global functions instead of JG_CTL
			// methods.
			script.AppendLine(parent.ID + ".Attributes.Add(\"OnClick\",\"JG_CTL.V_PrintPdf();\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_OpenButtonClick\",\"JG_CTL.V_OpenButtonClick();\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_CloseButtonClick\",\"JG_CTL.V_CloseButtonClick();\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_DocumentOpened\",\"JG_CTL.V_DocumentOpened2();\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_DocumentClosed\",\"JG_CTL.V_DocumentClosed();\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_SealAdd\",\"JG_CTL.V_SealAdd(num);\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_AddCaKeyToPDFAfter\",\"JG_CTL.V_AddCaKeyToPDFAfter(result);\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_AddJXKeyToPDFAfter\",\"JG_CTL.V_AddJXKeyToPDFAfter(result,errcode,errmsg);\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_AddHandSignatureToPDFAfter\",\"JG_CTL.V_AddHandSignatureToPDFAfter(result);\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_AddSignerBeforeSeal\",\"JG_CTL.V_AddSignerBeforeSeal(LoginName,UserName);\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_SaveAsLocalFile\",\"JG_CTL.V_SaveAsLocalFile(result,errcode,errmsg);\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_UploadFileToPathBefore\",\"JG_CTL.V_UploadFileToPathBefore(isBigFile,result,filename);\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_UploadFileToPathEnd\",\"JG_CTL.V_UploadFileToPathEnd(isBigFile,result,errcode,errmsg);\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_UploadFileToPath2Before\",\"JG_CTL.V_UploadFileToPath2Before(isBigFile,result,strOFDPath,filename);\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_UploadFileToPath2End\",\"JG_CTL.V_UploadFileToPath2End(isBigFile,result,errcode,errmsg);\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_PDFDownloadButtonClick\",\"JG_CTL.V_PDFDownloadButtonClick();\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_PDFPrintButtonClick\",\"JG_CTL.V_PDFPrintButtonClick();\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_PDFSaveAsFileAfter\",\"V_PDFSaveAsFileAfter(result);\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_PDFPrintFileAfter\",\"V_PDFPrintFileAfter(result);\");");
			return script.ToString();
		}

		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public StringBuilder CreateJSObject()
		{
			// Returns a new, empty builder on each call.
			return new StringBuilder();
		}

		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool HasSeal(string PDFPath)
		{
			bool result = false;
			StreamReader reader = null;
			try
			{
				// StreamReader reads the PDF as text line by line. A marker line is only found if
				// it starts at the beginning of a line once the file is split at line breaks.
				reader = new StreamReader(PDFPath);
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					// The first line that starts with one marker and also contains the other ends
					// the scan early with true.
					if (line.StartsWith("PDF_OP.4") && line.Contains("ceba.transtion.ent"))
					{
						result = true;
						break;
					}
				}
				return result;
			}
			catch
			{
				// A missing or unreadable file gives false, the same answer as a file with no
				// marker.
				return false;
			}
			finally
			{
				// The reader is closed on every path, including the early break and the catch.
				if (reader != null)
				{
					reader.Close();
				}
				reader = null;
			}
		}

		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetImgStr(int idx, string strLicenseKey)
		{
			// The ActiveX control is placed on a borderless, visible form far off-screen with no
			// taskbar entry, so it has a hosting window before ReadSealInfo is called without
			// showing anything.
			Form form = new Form();
			form.FormBorderStyle = FormBorderStyle.None;
			form.AutoSize = true;
			form.Location = new System.Drawing.Point(-22000, -22000);
			form.StartPosition = FormStartPosition.Manual;
			form.ShowInTaskbar = false;
			form.Visible = true;
			try
			{
				AxOCXTOCHENLib.AxOcxToChen axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
				axOcxToChen.Dock = DockStyle.Fill;
				axOcxToChen.Location = new System.Drawing.Point(0, 0);
				axOcxToChen.Name = "AxOcxToChen";
				form.Controls.Add(axOcxToChen);
				// ReadSealInfo's string is returned as is. GetImgCnt treats it as a list separated
				// by "~".
				return axOcxToChen.ReadSealInfo();
			}
			catch (Exception)
			{
				return "";
			}
			finally
			{
				// Disposing the form also disposes the control added to its Controls collection.
				form.Dispose();
			}
		}

		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int GetImgCnt(string strLicenseKey)
		{
			// Counts the "~"-separated parts: "a~b~c" gives 3. Because splitting an empty string
			// yields one element, an empty result from GetImgStr still gives 1.
			return System.Text.RegularExpressions.Regex.Split(GetImgStr(0, strLicenseKey), "~").Length;
		}

		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool SignCheck(string pdfPath, string pin, string LicenseKey)
		{
			// As in GetImgStr, the SDK control is hosted on an off-screen visible form so it can
			// be created and used without appearing.
			Form form = new Form();
			form.FormBorderStyle = FormBorderStyle.None;
			form.Location = new System.Drawing.Point(-12000, -12000);
			form.ShowInTaskbar = false;
			form.Visible = true;
			try
			{
				AxFoxitReaderSDKProLib.AxFoxitReaderSDK axFoxitReaderSDK = new AxFoxitReaderSDKProLib.AxFoxitReaderSDK();
				axFoxitReaderSDK.Dock = DockStyle.Fill;
				axFoxitReaderSDK.Location = new System.Drawing.Point(0, 0);
				axFoxitReaderSDK.Name = "axFoxitReaderSDK";
				form.Controls.Add(axFoxitReaderSDK);
				string lic = LicenseKey;
				// The control is unlocked and given the license before OpenFile, because the later
				// calls follow on from this setup.
				axFoxitReaderSDK.UnLockActiveX("FoxitReader", "YOUR_FOXIT_UNLOCK_CODE");
				axFoxitReaderSDK.FX_SignPDF_AddAboutLicense(lic);
				if (axFoxitReaderSDK.OpenFile(pdfPath, ""))
				{
					// The pin is used to add a signature to the opened document. The result is
					// true only when the file opens, the add succeeds and the control then reports
					// at least one signature.
					if (!axFoxitReaderSDK.AddSignatureFromNormalType(0, 0f, 0f, 1, pin))
					{
						return false;
					}
					return axFoxitReaderSDK.GetCurrentSignatureCount() > 0;
				}
				return false;
			}
			catch (Exception)
			{
				// Any exception from creating, unlocking or opening gives false, and the form is
				// still disposed in finally.
				return false;
			}
			finally
			{
				form.Dispose();
			}
		}

		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Dictionary<string, string> T_PDFSignInfo()
		{
			// Same keys as in PDF39, but both values are empty strings.
			return new Dictionary<string, string>
			{
				{ "T_PDFFileType", "" },
				{ "T_PDFPrintType", "" }
			};
		}

		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetQZEndTime(string strLic)
		{
			return "";
		}
	}

	public partial class PDF41 : AbstractDoc, IPdf
	{
		/// <summary>
		/// InitScript overwrites this field on every call with the StampSvrUrl app setting. No
		/// other member of this class reads it.
		/// </summary>
		private string configValue;
		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
		{
			return "document.write(\"<object classid=\\\"clsid:36EC3DAB-ED1E-4946-8CE5-074D234A2619\\\" id=\\\"" + parent.ObjId + "\\\" width=\\\"" + Width.ToString() + "\\\" height=\\\"" + Height.ToString() + "\\\">\");document.write(\"---<param name=\\\"V_CurrPage\\\" value=\\\"" + parent.PDFTip + "\\\">---\");document.write(\"</object>\");";
		}

		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string InitScript(EpDocShowCtl parent)
		{
			StringBuilder script = new StringBuilder();
			script.Append("try{");
			// This variant addresses the control as document.all.sifone_exec_ctrl, matching the
			// name used by OpenScript, CloseScript and FunctionScript below.
			script.Append("var docObj=document.all.sifone_exec_ctrl;");
			script.Append("docObj.V_ShowOpenButton = " + (parent.CanOpenCloseFile ? "true" : "false") + ";");
			script.Append("docObj.V_ShowOpenButton = " + (parent.CanOpenCloseFile ? "true" : "false") + ";");
			script.Append("docObj.V_ShowPrintButton = " + (parent.CanPrintFile ? "true" : "false") + ";");
			script.Append("docObj.V_ShowSearSealButton = " + (parent.CanSignFile ? "true" : "false") + ";");
			// V_DisCheckAddSealColor is set to the value of CanRemarkFile: false when remarks are
			// not allowed, true when they are.
			if (!parent.CanRemarkFile)
			{
				script.Append("docObj.V_DisCheckAddSealColor = false;");
			}
			else
			{
				script.Append("docObj.V_DisCheckAddSealColor = true;");
			}
			// AppSettings returns null for a missing key. IsNullOrEmpty then skips all three
			// stamp-server assignments, and the client keeps its own defaults.
			configValue = ConfigurationManager.AppSettings["StampSvrUrl"];
			if (!string.IsNullOrEmpty(configValue))
			{
				script.Append("docObj.V_StampSvr=\"" + configValue + "\";");
				script.Append("docObj.V_LogAccount=\"client\";");
				script.Append("docObj.V_LogPassword=\"YOUR_PASSWORD\";");
			}
			script.Append("}catch(err){alert(err.message);}");
			return script.ToString().Replace("peofile::", "http://").Replace("@V_OpenUrl", "");
		}

		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string FunctionScript(EpDocShowCtl parent)
		{
			StringBuilder script = new StringBuilder();
			// Uses the same event names as PDF40, but the close, closed and seal-add handlers call
			// the "2" variants. The parameter names differ too, for example errorCode,
			// errorMessage, subject and cardId.
			script.AppendLine(parent.ID + ".Attributes.Add(\"OnClick\",\"sifone_exec_ctrl.V_PrintPdf();\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_OpenButtonClick\",\"sifone_exec_ctrl.V_OpenButtonClick();\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_CloseButtonClick\",\"sifone_exec_ctrl.V_CloseButtonClick2();\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_DocumentOpened\",\"sifone_exec_ctrl.V_DocumentOpened2();\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_DocumentClosed\",\"sifone_exec_ctrl.V_DocumentClosed2();\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_SealAdd\",\"sifone_exec_ctrl.V_SealAdd2(num);\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_AddCaKeyToPDFAfter\",\"sifone_exec_ctrl.V_AddCaKeyToPDFAfter(result);\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_AddJXKeyToPDFAfter\",\"sifone_exec_ctrl.V_AddJXKeyToPDFAfter(result,errorCode,errorMessage);\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_AddHandSignatureToPDFAfter\",\"sifone_exec_ctrl.V_AddHandSignatureToPDFAfter(result);\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_AddSignerBeforeSeal\",\"sifone_exec_ctrl.V_AddSignerBeforeSeal(subject,userName,cardId);\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_SaveAsLocalFile\",\"sifone_exec_ctrl.V_SaveAsLocalFile(result,errorCode,errorMessage);\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_UploadFileToPathBefore\",\"sifone_exec_ctrl.V_UploadFileToPathBefore(isBigFile,result,filename);\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_UploadFileToPathEnd\",\"sifone_exec_ctrl.V_UploadFileToPathEnd(isBigFile,result,errorCode,errorMessage);\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_UploadFileToPath2Before\",\"sifone_exec_ctrl.V_UploadFileToPath2Before(isBigFile,result,strOFDPath,filename);\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_UploadFileToPath2End\",\"sifone_exec_ctrl.V_UploadFileToPath2End(isBigFile,result,errorCode,errorMessage);\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_PDFDownloadButtonClick\",\"sifone_exec_ctrl.V_PDFDownloadButtonClick();\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_PDFPrintButtonClick\",\"sifone_exec_ctrl.V_PDFPrintButtonClick();\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_PDFSaveAsFileAfter\",\"V_PDFSaveAsFileAfter(result);\");");
			script.AppendLine(parent.ID + ".Attributes.Add(\"V_PDFPrintFileAfter\",\"V_PDFPrintFileAfter(result);\");");
			return script.ToString();
		}

		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string OpenScript()
		{
			return "var docObj=document.all.sifone_exec_ctrl;docObj.V_OpenButtonClick();";
		}

		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string CloseScript()
		{
			// Calls V_CloseButtonClick2, the same handler that FunctionScript binds for
			// V_CloseButtonClick.
			return "var docObj=document.all.sifone_exec_ctrl;docObj.V_CloseButtonClick2();";
		}

		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string SignEvent(EpDocShowCtl parent)
		{
			// Forwards the seal-add count to V_SealAdd2, matching the V_SealAdd binding in
			// FunctionScript.
			return "function " + parent.ObjId + "::OnSealAdd(num)\r\n{\r\n" + parent.ObjId + ".V_SealAdd2(num);\r\n}\r\n";
		}

		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public StringBuilder CreateJSObject()
		{
			// Returns a new, empty builder on each call.
			return new StringBuilder();
		}

		[MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int GetSealCnt(string pdfPath)
		{
			com.kinggrid.pdf.executes.PdfElectronicSealDetails pdfElectronicSealDetails = null;
			int result = 0;
			try
			{
				// The PDF library opens the file, runs the registered seal-detail executor in
				// DoExecute, and the count of seals it collected is returned.
				com.kinggrid.pdf.KGPdfHummer kGPdfHummer = com.kinggrid.pdf.KGPdfHummer.CreateInstance(pdfPath, null, true);
				pdfElectronicSealDetails = new com.kinggrid.pdf.executes.PdfElectronicSealDetails();
				kGPdfHummer.AddExecute(pdfElectronicSealDetails);
				kGPdfHummer.DoExecute();
				result = pdfElectronicSealDetails.GetSeals().Count;
			}
			catch (Exception ex)
			{
				// Unlike HasSeal and the SignCheck methods, failures here reach the caller instead
				// of turning into a default value.
				throw ex;
			}
			return result;
		}
	}
}
