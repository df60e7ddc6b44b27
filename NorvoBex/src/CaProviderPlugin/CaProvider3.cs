/*
 * Implements the CommonCA contract with fixed results, ignoring every argument. Init calls and
 * CheckUserPin report 1, certificate and signing queries return empty strings, and both
 * verification methods return one shared string-table value. The script builders work differently:
 * they pull text from the string table and splice in the current web request's application path.
 * That makes them depend on a live HttpContext, while the other members depend on no state beyond
 * the progIds field.
 */
using System;
using System.Text;
using System.Web;
using NorvoBex;

namespace CaProviderPlugin;

internal class CaProvider3 : NorvoBex.CommonCA
{
	/// <summary>
	/// Set once in the constructor to two empty strings; GetProgID returns this same array
	/// instance, so a caller that edits the result changes what later callers see.
	/// </summary>
	private string[] progIds;

	public CaProvider3()
	{
		progIds = new string[2] { "", "" };
	}

	public override int CAType()
	{
		// Constant provider type code; it does not depend on any instance state.
		return 224;
	}

	public override string[] GetProgID()
	{
		return progIds;
	}

	/// <summary>
	/// Returns 1 for any value of d. The catch would log the exception message and stack trace
	/// between two string-table prefixes and return 0.
	/// </summary>
	public override int CAInit(int d)
	{
		try
		{
			return 1;
		}
		catch (Exception exception)
		{
			WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3231742) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3231774) + exception.StackTrace);
			return 0;
		}
	}

	public override void CAClose()
	{
	}

	/// <summary>
	/// Returns 1 whatever d, e and i hold, including null.
	/// </summary>
	public override int CertInit(int d, string e, string i)
	{
		try
		{
			return 1;
		}
		catch (Exception exception)
		{
			WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3231802) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3231774) + exception.StackTrace);
			return 1;
		}
	}

	/// <summary>
	/// Each certificate query below returns an empty string, so callers cannot tell a missing
	/// certificate from a present one by value alone.
	/// </summary>
	public override string GetCertSN()
	{
		try
		{
			return "";
		}
		catch (Exception exception)
		{
			WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3231838) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3231774) + exception.StackTrace);
			return "";
		}
	}

	public override string GetCertUnitName()
	{
		try
		{
			return "";
		}
		catch (Exception exception)
		{
			WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3231878) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3231774) + exception.StackTrace);
			return "";
		}
	}

	public override string GetCertValidDate()
	{
		try
		{
			return "";
		}
		catch (Exception exception)
		{
			WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3231920) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3231774) + exception.StackTrace);
			return "";
		}
	}

	public override string GetCertDN(string d)
	{
		try
		{
			return "";
		}
		catch (Exception exception)
		{
			WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3231960) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3231774) + exception.StackTrace);
			return "";
		}
	}

	public override string GetCertConext()
	{
		try
		{
			return "";
		}
		catch (Exception exception)
		{
			WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3232000) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3231774) + exception.StackTrace);
			return "";
		}
	}

	/// <summary>
	/// Returns an empty string for any input; the failure log would also append the input d after
	/// the stack trace.
	/// </summary>
	public override string SignData(string d, short e)
	{
		try
		{
			return "";
		}
		catch (Exception exception)
		{
			WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3232038) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3231774) + exception.StackTrace + StringTable.StringTable.GetString2(94638) + d);
			return "";
		}
	}

	/// <summary>
	/// All seven arguments are ignored and the result is the same string-table value that
	/// DataVerifyOnServer returns. The failure log would record d, e and i, each after its own
	/// label.
	/// </summary>
	public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as)
	{
		try
		{
			return StringTable.StringTable.GetString2(69826);
		}
		catch (Exception exception)
		{
			WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3232076) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3231774) + exception.StackTrace + StringTable.StringTable.GetString2(94760) + d + StringTable.StringTable.GetString2(94774) + e + StringTable.StringTable.GetString2(94796) + i);
			return "";
		}
	}

	public override string DataVerifyOnServer(string d, string e, string i)
	{
		// Logs at Info level before returning; unlike the other methods, nothing here is wrapped
		// in a try.
		WriteLog(CABase.LogLevel.Info, StringTable.StringTable.GetString2(3232112));
		return StringTable.StringTable.GetString2(69826);
	}

	public override string GetCertEncrypt()
	{
		try
		{
			return "";
		}
		catch (Exception exception)
		{
			WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3232194) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(3231774) + exception.StackTrace);
			return "";
		}
	}

	/// <summary>
	/// Both session-key methods return an empty string directly, without a try block or logging.
	/// </summary>
	public override string GetEncryptSK(string d, string e)
	{
		return "";
	}

	public override string GetDecryptSK(string d)
	{
		return "";
	}

	/// <summary>
	/// Builds the script line by line, so the AppendLine order is the order of the emitted script.
	/// HttpContext.Current must be non-null, so this only works during a web request.
	/// </summary>
	public override StringBuilder EpClientJS()
	{
		StringBuilder script = new StringBuilder();
		// The suffix is DateTime.Now.Millisecond, a value from 0 to 999. For example, an
		// application path "/app" at 12:00:00.437 yields "/app" + suffix + "437". Two calls in
		// different seconds can produce the same URL.
		string requestUrl = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + DateTime.Now.Millisecond;
		string text2 = StringTable.StringTable.GetString2(3232228);
		script.AppendLine(StringTable.StringTable.GetString2(3236406));
		script.AppendLine(StringTable.StringTable.GetString2(3236466) + text2 + StringTable.StringTable.GetString2(3236532));
		script.AppendLine(StringTable.StringTable.GetString2(3236654));
		script.AppendLine(StringTable.StringTable.GetString2(3237212));
		script.AppendLine(StringTable.StringTable.GetString2(3237758));
		script.AppendLine(StringTable.StringTable.GetString2(3238350));
		script.AppendLine(StringTable.StringTable.GetString2(3239100));
		script.AppendLine(StringTable.StringTable.GetString2(3239780));
		script.AppendLine(StringTable.StringTable.GetString2(360848));
		script.AppendLine(StringTable.StringTable.GetString2(3240136));
		script.AppendLine(StringTable.StringTable.GetString2(3240382));
		script.AppendLine(StringTable.StringTable.GetString2(3240986));
		script.AppendLine(StringTable.StringTable.GetString2(2387784));
		script.AppendLine(StringTable.StringTable.GetString2(3241800));
		script.AppendLine(StringTable.StringTable.GetString2(3242978));
		script.AppendLine(StringTable.StringTable.GetString2(3243344));
		script.AppendLine(StringTable.StringTable.GetString2(118890));
		script.AppendLine(StringTable.StringTable.GetString2(1836446));
		// Only this final line embeds requestUrl; text2 was spliced into the second line.
		script.AppendLine(StringTable.StringTable.GetString2(3243718) + requestUrl + StringTable.StringTable.GetString2(3243784));
		return script;
	}

	/// <summary>
	/// Three fixed string-table lines with no request data, so it does not need an HttpContext.
	/// </summary>
	public override StringBuilder EpClientObj()
	{
		StringBuilder script = new StringBuilder();
		script.AppendLine(StringTable.StringTable.GetString2(3244088));
		script.AppendLine(StringTable.StringTable.GetString2(3244310));
		script.AppendLine(StringTable.StringTable.GetString2(1235036));
		return script;
	}

	public override string EpClientAxdName()
	{
		// An empty name is returned rather than null.
		return "";
	}

	public override string ZhengShuType()
	{
		return StringTable.StringTable.GetString2(69820);
	}

	public override StringBuilder EpClientJS4JS()
	{
		StringBuilder script = new StringBuilder();
		// basePath is the application path plus a fixed string-table suffix, and it is inlined
		// into the single emitted line below.
		string basePath = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912);
		script.AppendLine(StringTable.StringTable.GetString2(188918) + basePath + StringTable.StringTable.GetString2(3244560));
		return script;
	}

	public override int CheckUserPin(string d)
	{
		// Accepts any pin, including null or empty, by always returning 1.
		return 1;
	}

	public override int GetCerType()
	{
		return 1;
	}

	public override string GetDeviceNum()
	{
		// Fixed string-table values; neither result depends on a device or on certificate state.
		return StringTable.StringTable.GetString2(3244636);
	}

	public override string CheckCert()
	{
		return StringTable.StringTable.GetString2(11324);
	}
}
