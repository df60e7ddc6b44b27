/*
 * Implements a certificate-authority provider whose members mostly return fixed values or text
 * looked up from a string table by numeric key. EpClientJS and EpClientObj build their text line
 * by line in a StringBuilder, and EpClientJS picks one of two line sequences from the inherited
 * UseCustomLayOut flag. GetDeviceNum is the only member that talks to a device: it creates a
 * signing control, hosts it on a form, reads a key serial number and disposes the control
 * afterwards.
 */
using System;
using System.Text;
using System.Windows.Forms;
using AxiSignaturePortalLib;
using static NorvoBex.CABase;
using CertAuthBridge;

namespace CaClient.Adapters
{
	[Obsolete("作废，具体咨询CA组")]
	internal class LegacyCaAdapter : CertAuthProvider
	{
		public override int CAType()
		{
			return 70;
		}

		/// <summary>
		/// None of the three parameters is read. The second string-table entry is returned only
		/// when looking up the first one throws.
		/// </summary>
		public override string DataVerifyOnServer(string d, string e, string i)
		{
			try
			{
				return StringTable.StringTable.GetString2(69826);
			}
			catch (Exception)
			{
				return StringTable.StringTable.GetString2(11324);
			}
		}

		public override StringBuilder EpClientJS()
		{
			StringBuilder js = new StringBuilder();
			// Both branches start with entry 158920, end with entries 118890 and 102530, and share
			// 162722, 163084 and 163876, so a change meant for both layouts has to be made in both
			// lists.
			if (UseCustomLayOut)
			{
				js.AppendLine(StringTable.StringTable.GetString2(158920));
				js.AppendLine(StringTable.StringTable.GetString2(159356));
				js.AppendLine(StringTable.StringTable.GetString2(159738));
				js.AppendLine(StringTable.StringTable.GetString2(160144));
				js.AppendLine(StringTable.StringTable.GetString2(160502));
				js.AppendLine(StringTable.StringTable.GetString2(160936));
				js.AppendLine(StringTable.StringTable.GetString2(161198));
				js.AppendLine(StringTable.StringTable.GetString2(161800));
				js.AppendLine(StringTable.StringTable.GetString2(162046));
				js.AppendLine(StringTable.StringTable.GetString2(162328));
				js.AppendLine(StringTable.StringTable.GetString2(162722));
				js.AppendLine(StringTable.StringTable.GetString2(163084));
				js.AppendLine(StringTable.StringTable.GetString2(163460));
				js.AppendLine(StringTable.StringTable.GetString2(163876));
				js.AppendLine(StringTable.StringTable.GetString2(118890));
				js.AppendLine(StringTable.StringTable.GetString2(102530));
			}
			else
			{
				js.AppendLine(StringTable.StringTable.GetString2(158920));
				js.AppendLine(StringTable.StringTable.GetString2(164194));
				js.AppendLine(StringTable.StringTable.GetString2(164656));
				js.AppendLine(StringTable.StringTable.GetString2(165142));
				js.AppendLine(StringTable.StringTable.GetString2(165594));
				js.AppendLine(StringTable.StringTable.GetString2(166126));
				js.AppendLine(StringTable.StringTable.GetString2(166486));
				js.AppendLine(StringTable.StringTable.GetString2(167168));
				js.AppendLine(StringTable.StringTable.GetString2(167496));
				js.AppendLine(StringTable.StringTable.GetString2(167862));
				js.AppendLine(StringTable.StringTable.GetString2(162722));
				js.AppendLine(StringTable.StringTable.GetString2(163084));
				js.AppendLine(StringTable.StringTable.GetString2(168408));
				js.AppendLine(StringTable.StringTable.GetString2(163876));
				js.AppendLine(StringTable.StringTable.GetString2(118890));
				js.AppendLine(StringTable.StringTable.GetString2(102530));
			}
			return js;
		}

		public override StringBuilder EpClientObj()
		{
			StringBuilder js = new StringBuilder();
			js.AppendLine(StringTable.StringTable.GetString2(168826));
			js.AppendLine(StringTable.StringTable.GetString2(104264));
			js.AppendLine(StringTable.StringTable.GetString2(104472));
			return js;
		}

		public override StringBuilder EpClientJS4JS()
		{
			// Callers always get an empty builder here.
			return new StringBuilder();
		}

		public override string EpClientAxdName()
		{
			return "";
		}

		public override string ZhengShuType()
		{
			return StringTable.StringTable.GetString2(69820);
		}

		public override int CheckUserPin(string newP)
		{
			// The new PIN is never inspected, so every input yields 2.
			return 2;
		}

		public override string GetDeviceNum()
		{
			AxiSignaturePortal axiSignaturePortal = null;
			try
			{
				// The control is added to a form between BeginInit and EndInit so it is hosted in
				// a container before any of its methods are called.
				axiSignaturePortal = new AxiSignaturePortal();
				axiSignaturePortal.BeginInit();
				Form form = new Form();
				form.Controls.Add(axiSignaturePortal);
				axiSignaturePortal.EndInit();
				axiSignaturePortal.WebShowInternalMsg(false);
				return axiSignaturePortal.WebGetKeySn();
			}
			catch (Exception ex)
			{
				// Message and stack trace go into one error entry before the exception is rethrown
				// to the caller.
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(169044) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(169084) + ex.StackTrace);
				throw ex;
			}
			finally
			{
				// Runs on success and failure alike. The null check covers a constructor that
				// throws before the variable is assigned.
				axiSignaturePortal?.Dispose();
			}
		}
	}
}
