/*
 * Supplies fixed settings for one certificate provider by overriding members of the
 * DS20CertificateProvider base class. Each override returns either a constant or text fetched from
 * StringTable.GetString2 by integer key. Results depend only on that table, not on instance state
 * or call order. The builder and dictionary methods create new objects on every call, so a caller
 * may change what it gets back without affecting later calls.
 */
using System.Collections.Generic;
using System.Text;

namespace CertificateSigning2
{
    class CertificateSignProvider : CertificateAdapters2.DS20CertificateProvider
    {
		/// <summary>
		/// NoInlining stops the JIT from inlining this body into callers, and every override below
		/// carries the same attribute.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			// Fixed type code handed to base-class logic, returned as a literal with nothing
			// derived at runtime.
			return 112;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			// Strings are appended in the order of the calls below, and AppendLine ends each with
			// Environment.NewLine, so reordering these calls changes the emitted text line by
			// line.
			StringBuilder scriptBuilder = new StringBuilder();
			scriptBuilder.AppendLine(StringTable.StringTable.GetString2(1058492));
            scriptBuilder.AppendLine(StringTable.StringTable.GetString2(1058666));
            scriptBuilder.AppendLine(StringTable.StringTable.GetString2(1059244));
            scriptBuilder.AppendLine(StringTable.StringTable.GetString2(321494));
            scriptBuilder.AppendLine(StringTable.StringTable.GetString2(1059948));
            scriptBuilder.AppendLine(StringTable.StringTable.GetString2(1060624));
            scriptBuilder.AppendLine(StringTable.StringTable.GetString2(325720));
            scriptBuilder.AppendLine(StringTable.StringTable.GetString2(326090));
            scriptBuilder.AppendLine(StringTable.StringTable.GetString2(326448));
            scriptBuilder.AppendLine(StringTable.StringTable.GetString2(326816));
            scriptBuilder.AppendLine(StringTable.StringTable.GetString2(752362));
            scriptBuilder.AppendLine(StringTable.StringTable.GetString2(327792));
            scriptBuilder.AppendLine(StringTable.StringTable.GetString2(328108));
            scriptBuilder.AppendLine(StringTable.StringTable.GetString2(328894));
            scriptBuilder.AppendLine(StringTable.StringTable.GetString2(329266));
            scriptBuilder.AppendLine(StringTable.StringTable.GetString2(329500));
            scriptBuilder.AppendLine(StringTable.StringTable.GetString2(329936));
            scriptBuilder.AppendLine(StringTable.StringTable.GetString2(1061390));
            scriptBuilder.AppendLine(StringTable.StringTable.GetString2(330772));
            scriptBuilder.AppendLine(StringTable.StringTable.GetString2(331308));
            scriptBuilder.AppendLine(StringTable.StringTable.GetString2(1061780));
            return scriptBuilder;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			// Follows the EpClientJS pattern with two table entries, giving exactly two
			// newline-terminated lines.
			StringBuilder objBuilder = new StringBuilder();
			objBuilder.AppendLine(StringTable.StringTable.GetString2(332306));
			objBuilder.AppendLine(StringTable.StringTable.GetString2(247480));
			return objBuilder;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			// Returns an empty string rather than null.
			return "";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			// Single table lookup; the value comes entirely from StringTable.
			return StringTable.StringTable.GetString2(69820);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string userId)
		{
			// Returns the constant 2 without any lookup or check in this class.
			return 2;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			// Builds three pairs, keys and values all from the table. The collection initializer
			// calls Add for each pair, so if two keys resolved to the same string, Add would throw
			// ArgumentException.
			return new Dictionary<string, string>
			{
				{
					StringTable.StringTable.GetString2(122908), 
					StringTable.StringTable.GetString2(122920)
				},
				{
					StringTable.StringTable.GetString2(122932), 
					StringTable.StringTable.GetString2(1062428)
				},
				{
					StringTable.StringTable.GetString2(125756), 
					StringTable.StringTable.GetString2(1065456)
				}
			};
		}
	}
}
