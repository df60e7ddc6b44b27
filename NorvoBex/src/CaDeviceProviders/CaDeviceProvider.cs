/*
 * Connects a certificate-authority device to the base client by overriding its hooks. It reports a
 * fixed type code and emits the script and object markup that a browser page needs to reach the
 * signing control. It also wraps two ActiveX controls for PIN checks and serial reads. Each
 * control call creates a new control and hosts it on a new Form before using it. Exceptions are
 * logged and turned into a fallback return value instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using App.ScriptBase2;
using NorvoBex;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using AxIWEBOALib;
using AxOCXTOCHENLib;

namespace CaDeviceProviders
{
	/// <summary>
	/// Every override builds its result fresh on each call, and no state is kept between calls.
	/// </summary>
	internal class CaDeviceProvider : CertificateAuthorityClient6
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 137;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			var sb = new StringBuilder();
			
			string JSServer = System.Configuration.ConfigurationManager.AppSettings["JSServer"];
			if(string.IsNullOrEmpty(JSServer))
			{
				JSServer = "127.0.0.1";
			}

			// Lines are appended in this fixed order, and each AppendLine adds a newline after its
			// text.
			sb.AppendLine(StringTable.StringTable.GetString2(199042));
			sb.AppendLine(StringTable.StringTable.GetString2(271666));
			sb.AppendLine(StringTable.StringTable.GetString2(278404));
			sb.AppendLine(StringTable.StringTable.GetString2(272748));
			sb.AppendLine(StringTable.StringTable.GetString2(273186));
			sb.AppendLine(StringTable.StringTable.GetString2(1452288) + JSServer + StringTable.StringTable.GetString2(1601176) + JSServer + StringTable.StringTable.GetString2(1601334));
			sb.AppendLine(StringTable.StringTable.GetString2(273630));
			sb.AppendLine(StringTable.StringTable.GetString2(1358264) + JSServer + StringTable.StringTable.GetString2(999404) + JSServer + StringTable.StringTable.GetString2(1383246));
			sb.AppendLine(StringTable.StringTable.GetString2(274422));
			sb.AppendLine(StringTable.StringTable.GetString2(1452956) + JSServer + StringTable.StringTable.GetString2(1601176) + JSServer + StringTable.StringTable.GetString2(1601682));
			sb.AppendLine(StringTable.StringTable.GetString2(274794));
			sb.AppendLine(StringTable.StringTable.GetString2(268986));
			sb.AppendLine(StringTable.StringTable.GetString2(269392));
			sb.AppendLine(StringTable.StringTable.GetString2(269676));
			sb.AppendLine(StringTable.StringTable.GetString2(269996));
			sb.AppendLine(StringTable.StringTable.GetString2(1602276));

			return sb;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			var sb = new StringBuilder();

			// This markup is static, and no configuration is read here.
			sb.AppendLine("<object ID='CaOCX' CLASSID='CLSID:0C3ECD9E-E93A-484c-865A-2CCD319D75A8'");
			sb.AppendLine("    CODEBASE='http://127.0.0.1:7080/NorvoBexClientCHENSA/Upload/SignatureSDK_V3.02.01.20140831.cab#Version=3,03,00,08'");
			sb.AppendLine(">");
			sb.AppendLine(" <param name='License' VALUE=''>");
			sb.AppendLine("</object>");

			return sb;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string Pin)
		{
			AxDocEdit axDocEdit = null;
			Form form = null;

			try
			{
				axDocEdit = new AxDocEdit();

				form = new Form();

				// The control is added to the form between BeginInit and EndInit, so it is sited
				// in a container before CheckUserPin is called.
				axDocEdit.BeginInit();
				form.Controls.Add(axDocEdit);
				axDocEdit.EndInit();

				// Returns 1 only when the control returns 1, 0 for any other value, and 2 if any
				// step throws.
				if (axDocEdit.CheckUserPin(19, Pin, "58679") == 1)
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, "sdk|" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
				return 2;
			}
			finally
			{
				// This runs on both return paths and on exceptions. Either variable is still null
				// only if its constructor did not complete.
				if (form != null)
				{
					form.Close();
				}
				if (axDocEdit != null)
				{
					axDocEdit.Dispose();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNumWithLic(string Pin)
		{
			AxOcxToChen axOcxToChen = null;

			try
			{
				axOcxToChen = new AxOcxToChen();
				axOcxToChen.BeginInit();

				Form form = new Form();
				form.Controls.Add(axOcxToChen);

				axOcxToChen.EndInit();

				// The PIN goes to the license call before ReadSerial. A null serial becomes "", so
				// callers get an empty string both when no serial is read and when an error
				// occurs.
				axOcxToChen.XSAddAboutLicense(Pin);
				string strV = axOcxToChen.ReadSerial(4);
				axOcxToChen.Dispose();
				if (strV == null)
				{
					strV = "";
				}
				return strV;
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2265584) + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
				return "";
			}
			finally
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{

			Dictionary<string, string> SignInfo = new Dictionary<string, string>();

			// Every value is a string, including IsOnlyRetSign, which holds the text "false".
			SignInfo["SealFileID"] = "signdocersige";
			SignInfo["SealFileName"] = "签名";
			SignInfo["IsOnlyRetSign"] = "false";

			return SignInfo;
		}
	}
}
