/*
 * Implements the CommonCA contract without talking to any device, so most members return
 * constants: CA type 330, no ProgIDs, PIN check result 2 and certificate type 1. Only EpClientJS
 * and EpClientObj build text, assembled from StringResolver entries. Neither method reads the
 * state of this class, so they can be called in any order.
 */
using System;
using System.Text;
using System.Web;
using StringTable;

namespace FallbackProviders
{
	internal class FallbackCertProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// Empty and never filled, so GetProgID always hands back a zero-length array rather than
		/// null.
		/// </summary>
		private String[] progIds = new String[] { };
		public override int CAType()
		{
			return 330;
		}

		public override string[] GetProgID()
		{
			return progIds;
		}

		public override StringBuilder EpClientJS()
		{
			// HttpContext.Current is read directly, so this only works during an ASP.NET request.
			// The suffix is the current millisecond (0 to 999), so the string can differ from one
			// call to the next.
			String js = System.Web.HttpContext.Current.Request.ApplicationPath + StringResolver.vsB5DaRCKrK(345186) + System.DateTime.Now.Millisecond.ToString();
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4355110));
			// The computed path is the only value placed between two fixed fragments; every other
			// line is a resolved string appended as is.
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4355244) + js + StringResolver.vsB5DaRCKrK(4355500));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4356032));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4356798));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4357222));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4357832));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4358148));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4358466));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4358814));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4359424));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4359746));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4360444));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4360700));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4361206));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4361748));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4362114));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4362562));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(1078130));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(1078278));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(1078468));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(1078688));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(1078852));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4362910));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4364330));
			return sb;
		}

		/// <summary>
		/// Returns three resolved lines in a fixed order, with nothing computed at run time.
		/// </summary>
		public override StringBuilder EpClientObj()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4366098));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4366328));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4366562));
			return sb;
		}

		/// <summary>
		/// An empty name rather than null, so callers that concatenate or compare it need no null
		/// check.
		/// </summary>
		public override String EpClientAxdName()
		{
			return "";
		}

		public override String ZhengShuType()
		{
			return StringResolver.vsB5DaRCKrK(70474);
		}

		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}

		/// <summary>
		/// The PIN is ignored and 2 is returned for every input.
		/// </summary>
		public override int CheckUserPin(string UserPin)
		{
			return 2;
		}

		public override int GetCerType()
		{
			return 1;
		}
	}
}
