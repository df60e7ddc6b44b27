/*
 * Adapts a certificate base class for one CA type: it reports a fixed type number, verifies
 * signatures on the server, emits client-side script lines and answers PIN checks with a fixed
 * code. Verification creates a COM object from a CLSID on first use and caches it in a field for
 * later calls. It then invokes a method on that object by late binding and maps the result to one
 * of two strings from the string table. Script output picks between two line sequences depending
 * on UseCustomLayOut.
 */
using EpSignature;
using System;
using System.Text;

namespace CaClient5
{
	/// <summary>
	/// The Obsolete flag is false, so code using this class still builds and only gets a warning.
	/// </summary>
	[Obsolete("作废，具体咨询CA组", false)]
	internal class CaClientAdapter2 : CertAdapter2.CertificateAdapter8
	{
		/// <summary>
		/// Null until the first DataVerifyOnServer call creates it; later calls reuse the same
		/// instance.
		/// </summary>
		private object verifierComObject;

		public override int CAType()
		{
			return 135;
		}

		public override string DataVerifyOnServer(string originalData, string signedData, string certData)
		{
			try
			{
				// Creation happens only while the field is null, so a failed creation is retried
				// on the next call.
				if (verifierComObject == null)
				{
					Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(2032760)));
					verifierComObject = Activator.CreateInstance(typeFromCLSID);
				}
				// The COM method receives the signed data, then the original data, then the
				// certificate, which is not this method's parameter order.
				object verifyResult = verifierComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(2032836), System.Reflection.BindingFlags.InvokeMethod, null, verifierComObject, new object[]
				{
					signedData,
					originalData,
					certData
				});
				// Success requires an exact text match; a null result or any other text falls
				// through to the failure string.
				if (verifyResult != null && verifyResult.ToString() == StringTable.StringTable.GetString2(69826))
				{
					return StringTable.StringTable.GetString2(69826);
				}
				return StringTable.StringTable.GetString2(11324);
			}
			catch (Exception ex)
			{
				// Lookup, creation and invocation errors are all logged and return the same string
				// as a failed verification, so callers cannot tell them apart.
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2237750) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2237782) + ex.StackTrace);
				return StringTable.StringTable.GetString2(11324);
			}
		}

		public override StringBuilder EpClientJS()
		{
			StringBuilder js = new StringBuilder();
			// Both branches share their first three and last five lines; only the nine middle
			// lines depend on the layout flag.
			if (UseCustomLayOut)
			{
				js.AppendLine(StringTable.StringTable.GetString2(2237810));
				js.AppendLine(StringTable.StringTable.GetString2(2237882));
				js.AppendLine(StringTable.StringTable.GetString2(199042));
				js.AppendLine(StringTable.StringTable.GetString2(2238460));
				js.AppendLine(StringTable.StringTable.GetString2(2238952));
				js.AppendLine(StringTable.StringTable.GetString2(2239374));
				js.AppendLine(StringTable.StringTable.GetString2(2239666));
				js.AppendLine(StringTable.StringTable.GetString2(240914));
				js.AppendLine(StringTable.StringTable.GetString2(172144));
				js.AppendLine(StringTable.StringTable.GetString2(2239970));
				js.AppendLine(StringTable.StringTable.GetString2(2240296));
				js.AppendLine(StringTable.StringTable.GetString2(2240990));
				js.AppendLine(StringTable.StringTable.GetString2(1127008));
				js.AppendLine(StringTable.StringTable.GetString2(1128280));
				js.AppendLine(StringTable.StringTable.GetString2(2241296));
				js.AppendLine(StringTable.StringTable.GetString2(924614));
				js.AppendLine(StringTable.StringTable.GetString2(1361438));
			}
			else
			{
				js.AppendLine(StringTable.StringTable.GetString2(2237810));
				js.AppendLine(StringTable.StringTable.GetString2(2237882));
				js.AppendLine(StringTable.StringTable.GetString2(199042));
				js.AppendLine(StringTable.StringTable.GetString2(2241730));
				js.AppendLine(StringTable.StringTable.GetString2(2242294));
				js.AppendLine(StringTable.StringTable.GetString2(2242790));
				js.AppendLine(StringTable.StringTable.GetString2(2243172));
				js.AppendLine(StringTable.StringTable.GetString2(245638));
				js.AppendLine(StringTable.StringTable.GetString2(98328));
				js.AppendLine(StringTable.StringTable.GetString2(2243568));
				js.AppendLine(StringTable.StringTable.GetString2(2243974));
				js.AppendLine(StringTable.StringTable.GetString2(2244754));
				js.AppendLine(StringTable.StringTable.GetString2(1127008));
				js.AppendLine(StringTable.StringTable.GetString2(1128280));
				js.AppendLine(StringTable.StringTable.GetString2(2241296));
				js.AppendLine(StringTable.StringTable.GetString2(924614));
				js.AppendLine(StringTable.StringTable.GetString2(1361438));
			}
			// Each call builds a new StringBuilder, so a caller appending to it does not affect
			// later calls.
			return js;
		}

		public override StringBuilder EpClientObj()
		{
			StringBuilder js = new StringBuilder();
			js.AppendLine(StringTable.StringTable.GetString2(247480));
			js.AppendLine(StringTable.StringTable.GetString2(1361718));
			return js;
		}

		public override int CheckUserPin(string pin)
		{
			// The pin is never examined; every call returns 2.
			return 2;
		}
	}
}
