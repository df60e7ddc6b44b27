using System.Runtime.CompilerServices;

namespace ClientScripts
{
	/// <summary>
	/// Serves one vendor's client script through the CertificateComProvider overrides; CAType says
	/// which vendor type, and the other two supply the page content.
	/// </summary>
	internal class ClientScriptProvider : CaCertificateProvider.CertificateComProvider
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			// Fixed vendor type code reported to callers; it must stay in step with whatever value
			// the portal uses to choose this provider.
			return 319;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override System.Text.StringBuilder EpClientJS()
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			// Each appended fragment becomes its own line, so the script comes out in exactly this
			// call order; reordering or dropping a fragment changes the script the portal runs.
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(3366116));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(3366334));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(3367868));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(3368474));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(3368714));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(3369864));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(3370884));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(3372056));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(3373242));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(3374380));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(3375872));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(3376984));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(3378162));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(3378540));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(3379424));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(3380288));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(3381414));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(3382480));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(3383516));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2386720));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(862946));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(118890));
			return stringBuilder;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override System.Text.StringBuilder EpClientObj()
		{
			// Always returns an empty builder, as this vendor needs no extra client object markup.
			return new System.Text.StringBuilder();
		}
	}
}
