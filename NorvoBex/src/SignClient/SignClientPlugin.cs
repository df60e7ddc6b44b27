/*
 * Fits a signing client to the ClientPluginBase contract, mostly by returning fixed values, script
 * lines and a small info map built from StringTable entries. GetDecryptSK is the only method that
 * calls out: it invokes a method by name through reflection on the SofClient object, passing
 * CertificateId and the caller's data. The constructor fills progIds, and GetProgID hands back
 * that same array. EpClientJS is the only method that branches on instance state, choosing its
 * lines by UseCustomLayOut.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using ClientPlugins;
using ResourceStrings;

namespace SignClient;
using StringTable = global::ResourceStrings.StringTable;

internal class SignClientPlugin : ClientPluginBase
{
	/// <summary>
	/// Filled once in the constructor with two entries. GetProgID returns this array itself, so a
	/// caller that changes its elements changes what later calls see.
	/// </summary>
	private string[] progIds;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override int CAType()
	{
		return 65;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override string[] GetProgID()
	{
		return progIds;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override string GetDecryptSK(string d)
	{
		object decryptedSK;
		try
		{
			// The method name comes from the string table and is resolved at run time against
			// SofClient's actual type, with CertificateId first and d second. SofClient and
			// CertificateId come from the base class and must be set before this runs. If the
			// invoked method returns null, ToString throws and the catch below handles it.
			decryptedSK = SofClient.GetType().InvokeMember(StringTable.uxNGTSVKIAB(1540106), BindingFlags.InvokeMethod, null, SofClient, new object[2] { CertificateId, d });
			return decryptedSK.ToString();
		}
		catch (Exception ex)
		{
			// Any failure, such as a missing member or an error inside the target, is logged with
			// its message and stack trace and not rethrown, so callers get an empty string instead
			// of an exception.
			ShowLog(StringTable.uxNGTSVKIAB(3586796) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(3586826) + ex.StackTrace);
			decryptedSK = "";
		}
		return (string)decryptedSK;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override StringBuilder EpClientJS()
	{
		StringBuilder script = new StringBuilder();
		// The custom-layout branch writes nineteen lines and the other writes eighteen. Both end
		// with the same seven entries, so a change to that closing part must be made in both
		// branches.
		if (UseCustomLayOut)
		{
			script.AppendLine(StringTable.uxNGTSVKIAB(1540794));
			script.AppendLine(StringTable.uxNGTSVKIAB(1558038));
			script.AppendLine(StringTable.uxNGTSVKIAB(3586854));
			script.AppendLine(StringTable.uxNGTSVKIAB(1552642));
			script.AppendLine(StringTable.uxNGTSVKIAB(1553220));
			script.AppendLine(StringTable.uxNGTSVKIAB(1553602));
			script.AppendLine(StringTable.uxNGTSVKIAB(1553968));
			script.AppendLine(StringTable.uxNGTSVKIAB(1554344));
			script.AppendLine(StringTable.uxNGTSVKIAB(1554602));
			script.AppendLine(StringTable.uxNGTSVKIAB(1555174));
			script.AppendLine(StringTable.uxNGTSVKIAB(1555434));
			script.AppendLine(StringTable.uxNGTSVKIAB(1559450));
			script.AppendLine(StringTable.uxNGTSVKIAB(1546090));
			script.AppendLine(StringTable.uxNGTSVKIAB(1546506));
			script.AppendLine(StringTable.uxNGTSVKIAB(1546974));
			script.AppendLine(StringTable.uxNGTSVKIAB(1547442));
			script.AppendLine(StringTable.uxNGTSVKIAB(1559820));
			script.AppendLine(StringTable.uxNGTSVKIAB(3587006));
			script.AppendLine(StringTable.uxNGTSVKIAB(3587438));
		}
		else
		{
			script.AppendLine(StringTable.uxNGTSVKIAB(1558038));
			script.AppendLine(StringTable.uxNGTSVKIAB(3586854));
			script.AppendLine(StringTable.uxNGTSVKIAB(1541584));
			script.AppendLine(StringTable.uxNGTSVKIAB(1542240));
			script.AppendLine(StringTable.uxNGTSVKIAB(1542678));
			script.AppendLine(StringTable.uxNGTSVKIAB(1543126));
			script.AppendLine(StringTable.uxNGTSVKIAB(1556748));
			script.AppendLine(StringTable.uxNGTSVKIAB(1557094));
			script.AppendLine(StringTable.uxNGTSVKIAB(3587682));
			script.AppendLine(StringTable.uxNGTSVKIAB(1544982));
			script.AppendLine(StringTable.uxNGTSVKIAB(1560954));
			script.AppendLine(StringTable.uxNGTSVKIAB(1546090));
			script.AppendLine(StringTable.uxNGTSVKIAB(1546506));
			script.AppendLine(StringTable.uxNGTSVKIAB(1546974));
			script.AppendLine(StringTable.uxNGTSVKIAB(1547442));
			script.AppendLine(StringTable.uxNGTSVKIAB(1559820));
			script.AppendLine(StringTable.uxNGTSVKIAB(3587006));
			script.AppendLine(StringTable.uxNGTSVKIAB(3587438));
		}
		return script;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override StringBuilder EpClientObj()
	{
		StringBuilder script = new StringBuilder();
		script.AppendLine(StringTable.uxNGTSVKIAB(1549234));
		script.AppendLine(StringTable.uxNGTSVKIAB(920354));
		return script;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override string EpClientAxdName()
	{
		return "";
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override string ZhengShuType()
	{
		return StringTable.uxNGTSVKIAB(13234);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override StringBuilder EpClientJS4JS()
	{
		return new StringBuilder();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override int CheckUserPin(string d)
	{
		// Returns 2 without looking at d.
		return 2;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override Dictionary<string, string> T_SignInfo()
	{
		Dictionary<string, string> signInfo = new Dictionary<string, string>();
		// Three fixed pairs are added. Add throws on a repeated key, so these three keys must stay
		// distinct.
		signInfo.Add(StringTable.uxNGTSVKIAB(29190), StringTable.uxNGTSVKIAB(29202));
		signInfo.Add(StringTable.uxNGTSVKIAB(29214), StringTable.uxNGTSVKIAB(3588020));
		signInfo.Add(StringTable.uxNGTSVKIAB(31974), StringTable.uxNGTSVKIAB(3590288));
		return signInfo;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public SignClientPlugin()
	{
		progIds = new string[2]
		{
			StringTable.uxNGTSVKIAB(1028484),
			StringTable.uxNGTSVKIAB(1549538)
		};
	}
}
