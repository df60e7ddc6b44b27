/*
 * Describes a certificate-authority provider that reports a fixed type code and builds client
 * script text by appending strings fetched from a string table by numeric key. Each method returns
 * a new StringBuilder, so callers can change one result without affecting later calls. The object
 * part is left empty.
 */
using System.Runtime.CompilerServices;

namespace ClientScripts
{
	internal class ClientScriptProvider : CaCertificateProvider.CertificateComProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			// Returns the constant 319 on every call without reading any state.
			return 319;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override System.Text.StringBuilder EpClientJS()
		{
			System.Text.StringBuilder script = new System.Text.StringBuilder();
			// Each AppendLine adds the looked-up text plus Environment.NewLine, so the script has
			// one line per key in call order; reordering these calls reorders the script.
			script.AppendLine(StringTable.StringTable.GetString2(3366116));
			script.AppendLine(StringTable.StringTable.GetString2(3366334));
			script.AppendLine(StringTable.StringTable.GetString2(3367868));
			script.AppendLine(StringTable.StringTable.GetString2(3368474));
			script.AppendLine(StringTable.StringTable.GetString2(3368714));
			script.AppendLine(StringTable.StringTable.GetString2(3369864));
			script.AppendLine(StringTable.StringTable.GetString2(3370884));
			script.AppendLine(StringTable.StringTable.GetString2(3372056));
			script.AppendLine(StringTable.StringTable.GetString2(3373242));
			script.AppendLine(StringTable.StringTable.GetString2(3374380));
			script.AppendLine(StringTable.StringTable.GetString2(3375872));
			script.AppendLine(StringTable.StringTable.GetString2(3376984));
			script.AppendLine(StringTable.StringTable.GetString2(3378162));
			script.AppendLine(StringTable.StringTable.GetString2(3378540));
			script.AppendLine(StringTable.StringTable.GetString2(3379424));
			script.AppendLine(StringTable.StringTable.GetString2(3380288));
			script.AppendLine(StringTable.StringTable.GetString2(3381414));
			script.AppendLine(StringTable.StringTable.GetString2(3382480));
			script.AppendLine(StringTable.StringTable.GetString2(3383516));
			script.AppendLine(StringTable.StringTable.GetString2(2386720));
			script.AppendLine(StringTable.StringTable.GetString2(862946));
			script.AppendLine(StringTable.StringTable.GetString2(118890));
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override System.Text.StringBuilder EpClientObj()
		{
			// An empty builder rather than null lets callers append or call ToString without a
			// null check.
			return new System.Text.StringBuilder();
		}
	}
}
