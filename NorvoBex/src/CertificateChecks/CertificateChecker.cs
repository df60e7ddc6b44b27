/*
 * Supplies a certificate device whose members return fixed values: type codes, an empty client
 * object and name, and client script text built from string-table entries with the request's
 * application path spliced in. No member keeps state, so calls can come in any order. The only
 * run-time inputs are the current HTTP context and the clock. CheckCert reads no certificate and
 * returns a fixed string-table entry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using NorvoBex;



namespace CertificateChecks
{
    using StringTable = global::StringTable.StringTable;
	internal class CertificateChecker : CertificateBridge45.CertificateDevice
	{
		public override int CAType()
		{
			// Constant type code that differs from the 255 returned by ServerSignVerifier, so the
			// two devices can be told apart by it.
			return 297;
		}

		public override System.Text.StringBuilder EpClientJS()
		{
			StringBuilder buffer = new StringBuilder();
			string strApplicationPath = "";
			// Outside a web request the path stays empty, yet the lines that embed it are still
			// emitted with nothing between their fixed parts.
			if (System.Web.HttpContext.Current != null)
			{
				// The current millisecond (0–999) follows the path and a separator entry, so at
				// 12:00:00.347 the path ends in 347; successive requests usually differ but can
				// repeat.
				strApplicationPath = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.GetString2(143306) + System.DateTime.Now.Millisecond.ToString();
			}
			// Lines come out in this fixed order, each ending with AppendLine's newline, so
			// reordering changes the emitted script.
			buffer.AppendLine(StringTable.GetString2(3312226));
			buffer.AppendLine(StringTable.GetString2(3312396) + strApplicationPath + StringTable.GetString2(3312794));
			buffer.AppendLine(StringTable.GetString2(3313332));
			buffer.AppendLine(StringTable.GetString2(3313878));
			buffer.AppendLine(StringTable.GetString2(3314200));
			buffer.AppendLine(StringTable.GetString2(3314510));
			buffer.AppendLine(StringTable.GetString2(3315046));
			buffer.AppendLine(StringTable.GetString2(3315704));
			buffer.AppendLine(StringTable.GetString2(3316204));
			buffer.AppendLine(StringTable.GetString2(3316568));
			buffer.AppendLine(StringTable.GetString2(3316926));
			buffer.AppendLine(StringTable.GetString2(3317572));
			buffer.AppendLine(StringTable.GetString2(3317888) + strApplicationPath + StringTable.GetString2(3318070));
			buffer.AppendLine(StringTable.GetString2(3318562));
			buffer.AppendLine(StringTable.GetString2(3319318));
			buffer.AppendLine(StringTable.GetString2(3320398));
			buffer.AppendLine(StringTable.GetString2(3320918));
			buffer.AppendLine(StringTable.GetString2(3321478));
			buffer.AppendLine(StringTable.GetString2(3322128));
			buffer.AppendLine(StringTable.GetString2(3322554));
			buffer.AppendLine(StringTable.GetString2(3322854));
			buffer.AppendLine(StringTable.GetString2(3323330));
			return buffer;
		}

		public override System.Text.StringBuilder EpClientObj()
		{
			// An empty builder rather than null, so callers can use it without a null check.
			StringBuilder buffer = new StringBuilder();
			return buffer;
		}

		public override string EpClientAxdName()
		{
			return "";
		}

		public override string ZhengShuType()
		{
			return StringTable.GetString2(69820);
		}
		public override System.Text.StringBuilder EpClientJS4JS()
		{
			StringBuilder buffer = new StringBuilder();
			// Unlike EpClientJS, HttpContext.Current is used without a null check, so this needs
			// an active HTTP request.
			string strApplicationPath = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.GetString2(188912);
			// All eleven lines share the same prefix entry and path and differ only in the
			// trailing entry.
			buffer.AppendLine(StringTable.GetString2(188918) + strApplicationPath + StringTable.GetString2(3323984));
			buffer.AppendLine(StringTable.GetString2(188918) + strApplicationPath + StringTable.GetString2(3324058));
			buffer.AppendLine(StringTable.GetString2(188918) + strApplicationPath + StringTable.GetString2(3324146));
			buffer.AppendLine(StringTable.GetString2(188918) + strApplicationPath + StringTable.GetString2(3324246));
			buffer.AppendLine(StringTable.GetString2(188918) + strApplicationPath + StringTable.GetString2(3324336));
			buffer.AppendLine(StringTable.GetString2(188918) + strApplicationPath + StringTable.GetString2(3324408));
			buffer.AppendLine(StringTable.GetString2(188918) + strApplicationPath + StringTable.GetString2(3324480));
			buffer.AppendLine(StringTable.GetString2(188918) + strApplicationPath + StringTable.GetString2(3324578));
			buffer.AppendLine(StringTable.GetString2(188918) + strApplicationPath + StringTable.GetString2(3324688));
			buffer.AppendLine(StringTable.GetString2(188918) + strApplicationPath + StringTable.GetString2(3324766));
			buffer.AppendLine(StringTable.GetString2(188918) + strApplicationPath + StringTable.GetString2(3324866));
			return buffer;
		}

		public override int GetCerType()
		{
			return 1;
		}

		public override string CheckCert()
		{
			// The try body only does a string-table lookup, so the catch branch runs only if that
			// lookup throws.
			try
			{
				return StringTable.GetString2(11324);
			}
			catch(System.Exception)
			{
				return StringTable.GetString2(69826);
			}
		}
		public override Dictionary<string, string> T_SignInfo()
		{
			// A new three-entry dictionary on every call; the initializer calls Add, so two equal
			// keys would throw ArgumentException.
			return new Dictionary<string, string>() { {StringTable.GetString2(122908), StringTable.GetString2(122920)}, {StringTable.GetString2(122932), StringTable.GetString2(850716)}, {StringTable.GetString2(125756), StringTable.GetString2(852600)} };
		}

		public override bool IsNeedCheckGetCertSN()
		{
			return false;
		}
	}

	
}
