/*
 * Supplies the client-side pieces and checks that this signing provider overrides from its base
 * class. Two methods assemble browser script and markup text line by line from string-table
 * entries. Two methods host ActiveX controls inside a Windows Form: one checks a user PIN, and the
 * other reads a device serial after passing a license code. A further method returns fixed signing
 * metadata. No method keeps state between calls, so they can be called in any order.
 */
using AxIWEBOALib;
using NorvoBex;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using App.ScriptBase2;

namespace ClientSigning.Bridge
{
	internal class SignatureClientProvider : CertificateAuthorityClient6
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			// The setting is looked up by a string-table key; when it is missing or empty, a
			// string-table default is used so the script never has a blank gap.
			string configValue = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(2224662)];
			if (string.IsNullOrEmpty(configValue))
			{
				configValue = StringTable.StringTable.GetString2(2224694);
			}
			script.AppendLine(StringTable.StringTable.GetString2(199042));
			script.AppendLine(StringTable.StringTable.GetString2(271666));
			script.AppendLine(StringTable.StringTable.GetString2(278404));
			script.AppendLine(StringTable.StringTable.GetString2(272748));
			script.AppendLine(StringTable.StringTable.GetString2(273186));
			// The configured value is spliced in twice between fixed fragments; the same pattern
			// repeats on the line that uses entry 1358264.
			script.AppendLine(StringTable.StringTable.GetString2(349376) + configValue + StringTable.StringTable.GetString2(999404) + configValue + StringTable.StringTable.GetString2(1382980));
			script.AppendLine(StringTable.StringTable.GetString2(273630));
			script.AppendLine(StringTable.StringTable.GetString2(1358264) + configValue + StringTable.StringTable.GetString2(999404) + configValue + StringTable.StringTable.GetString2(1383246));
			script.AppendLine(StringTable.StringTable.GetString2(274422));
			script.AppendLine(StringTable.StringTable.GetString2(268398));
			script.AppendLine(StringTable.StringTable.GetString2(274794));
			script.AppendLine(StringTable.StringTable.GetString2(268986));
			script.AppendLine(StringTable.StringTable.GetString2(269392));
			script.AppendLine(StringTable.StringTable.GetString2(269676));
			script.AppendLine(StringTable.StringTable.GetString2(269996));
			script.AppendLine(StringTable.StringTable.GetString2(1087586));
			// The builder is returned unfinished so callers can append more or render it as is.
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder html = new StringBuilder();
			html.AppendLine(StringTable.StringTable.GetString2(275236));
			html.AppendLine(StringTable.StringTable.GetString2(275464));
			html.AppendLine(StringTable.StringTable.GetString2(275688));
			html.AppendLine(StringTable.StringTable.GetString2(275910));
			html.AppendLine(StringTable.StringTable.GetString2(265148));
			return html;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string userPass)
		{
			AxIWEBOALib.AxDocEdit axDocEdit = null;
			Form form = null;
			try
			{
				// Each call creates its own control and form, and the finally block tears them
				// down again.
				axDocEdit = new AxIWEBOALib.AxDocEdit();
				form = new Form();
				// The control is added to a form between BeginInit and EndInit so it has a
				// container when its ActiveX object is created.
				axDocEdit.BeginInit();
				form.Controls.Add(axDocEdit);
				axDocEdit.EndInit();
				// Results: 1 when the control reports 1, 2 when any exception is thrown (after
				// logging), and 0 for any other result.
				if (axDocEdit.CheckUserPin(19, userPass, StringTable.StringTable.GetString2(884852)) == 1)
				{
					return 1;
				}
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2225258) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2225288) + ex.StackTrace);
				return 2;
			}
			finally
			{
				if (form != null)
				{
					form.Close();
				}
				if (axDocEdit != null)
				{
					axDocEdit.Dispose();
				}
			}
			// Reached only when the check completed without throwing but did not return 1.
			return 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNumWithLic(string licCode)
		{
			AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
			try
			{
				axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
				axOcxToChen.BeginInit();
				Form form = new Form();
				form.Controls.Add(axOcxToChen);
				axOcxToChen.EndInit();
				axOcxToChen.XSAddAboutLicense(licCode);
				string serial = axOcxToChen.ReadSerial(4);
				axOcxToChen.Dispose();
				// A null serial becomes an empty string, so callers get "" both here and after a
				// logged exception.
				if (serial == null)
				{
					serial = "";
				}
				return serial;
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2225316) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2225288) + ex.StackTrace);
			}
			finally
			{
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			// A new three-entry dictionary is built on every call, so callers may modify it
			// freely.
			return new Dictionary<string, string>
			{
				{
					StringTable.StringTable.GetString2(122908),
					StringTable.StringTable.GetString2(122920)
				},
				{
					StringTable.StringTable.GetString2(122932),
					StringTable.StringTable.GetString2(884974)
				},
				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(887546)
				}
			};
		}
	}
}
