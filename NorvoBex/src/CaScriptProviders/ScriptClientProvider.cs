/*
 * Subclass of CertificateAuthorityProvider2 whose overrides each build fixed text from
 * StringTable.GetString2 lookups by numeric id. EpClientJS assembles a multi-line script from
 * three kinds of line: plain fixed lines, one line carrying the current request's application path
 * with the current millisecond appended, and fifteen lines that each join a pair of looked-up
 * values. EpClientObj returns four fixed lines, and T_SignInfo returns a three-entry dictionary.
 * Each method builds and returns a fresh object and no state is kept between calls, so the methods
 * can be called in any order.
 */
using System.Collections.Generic;
using System.Text;

namespace CaScriptProviders
{
  /// <summary>
  /// Has no fields, so every override derives its result only from string lookups, the HTTP context
  /// and the clock.
  /// </summary>
  internal class ScriptClientProvider : CertificateSigning7.CertificateAuthorityProvider2
  {
    /// <summary>
    /// Constant result, identical for every instance and call, and unlike the other values it is
    /// not read from the string table.
    /// </summary>
    public override int CAType() => 271;

    /// <summary>
    /// Returns a new StringBuilder on each call, so callers may append to it or keep it without
    /// affecting later calls. Lines are emitted in the order of the AppendLine calls. The lookups
    /// stored in locals emit nothing themselves and only feed the paired lines at the end.
    /// </summary>
    public override StringBuilder EpClientJS()
    {
      var script = new StringBuilder();
      // Starts as an empty string rather than null, so the later concatenation is well defined
      // when no request is active.
      var appPath = "";
      script.AppendLine(StringTable.StringTable.GetString2(1045324));
      script.AppendLine(StringTable.StringTable.GetString2(958872));
      script.AppendLine(StringTable.StringTable.GetString2(1045540));
      script.AppendLine(StringTable.StringTable.GetString2(1046308));
      script.AppendLine(StringTable.StringTable.GetString2(960152));
      // First group of fifteen values, read here but used only in the paired lines at the end,
      // where each is matched by position with one value of the second group.
      var T_GetAllUserCerInfo = StringTable.StringTable.GetString2(2884444);
      var T_GetUserCerInfo = StringTable.StringTable.GetString2(2884710);
      var T_GetUserSckInfo = StringTable.StringTable.GetString2(2884848);
      var T_GetUserCacheCerInfo = StringTable.StringTable.GetString2(2885326);
      var T_GetLocalClientVersion = StringTable.StringTable.GetString2(2885474);
      var T_GetLocalClientSuperStatus = StringTable.StringTable.GetString2(2885622);
      var T_ClearCache = StringTable.StringTable.GetString2(2886032);
      var T_GetLocalClientPid = StringTable.StringTable.GetString2(2886286);
      var T_CallServer_SyncPost = StringTable.StringTable.GetString2(2886500);
      var T_CallServer_SyncPostSync = StringTable.StringTable.GetString2(2886662);
      var T_CallServer_AsyncPost = StringTable.StringTable.GetString2(2887028);
      var T_CallServer_AsyncPostAsync = StringTable.StringTable.GetString2(2887340);
      var T_CallServer_QueryResult = StringTable.StringTable.GetString2(2887898);
      var T_CallServer_ApplyForEntry = StringTable.StringTable.GetString2(2888686);
      var T_CallServer_QueryForEntryResult = StringTable.StringTable.GetString2(2888740);
      script.AppendLine(StringTable.StringTable.GetString2(1052800));
      script.AppendLine(StringTable.StringTable.GetString2(1053224));
      // HttpContext.Current is null off a request thread, so the guard avoids a
      // NullReferenceException there. When a context is present, appPath is ApplicationPath, then
      // a fixed fragment, then DateTime.Now.Millisecond, which runs from 0 to 999 and is not
      // padded. For a request to "/app" at 10:15:30.007 the suffix is "7", and at .250 it is
      // "250".
      if (System.Web.HttpContext.Current != null)
        appPath = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + System.DateTime.Now.Millisecond;
      script.AppendLine(StringTable.StringTable.GetString2(2889040));
      script.AppendLine(StringTable.StringTable.GetString2(2893172));
      script.AppendLine(StringTable.StringTable.GetString2(2926368));
      script.AppendLine(StringTable.StringTable.GetString2(2985710));
      // Second group of fifteen values: the n-th value here shares a line with the n-th value of
      // the first group, so reordering or inserting into either group shifts every later pairing.
      var T_CallServer_SyncQuery = StringTable.StringTable.GetString2(2986002);
      var T_CallServer_SyncQuerySync = StringTable.StringTable.GetString2(2986680);
      var T_CallServer_SyncQueryByKeyValues = StringTable.StringTable.GetString2(2986884);
      var T_CallServer_SyncQueryByKeyValuesSync = StringTable.StringTable.GetString2(2987002);
      var T_CallServer_AsyncQuery = StringTable.StringTable.GetString2(2987136);
      var T_CallServer_AsyncQueryAsync = StringTable.StringTable.GetString2(2987268);
      var T_CallServer_AsyncQueryByKeyValues = StringTable.StringTable.GetString2(2987496);
      var T_CallServer_AsyncQueryByKeyValuesAsync = StringTable.StringTable.GetString2(2987604);
      var T_CallServer_AsyncGetResult = StringTable.StringTable.GetString2(2987712);
      var T_CallServer_SyncDoWork = StringTable.StringTable.GetString2(2987936);
      var T_CallServer_SyncDoWorkSync = StringTable.StringTable.GetString2(2988476);
      var T_CallServer_AsyncDoWork = StringTable.StringTable.GetString2(2988506);
      var T_CallServer_AsyncDoWorkAsync = StringTable.StringTable.GetString2(2988562);
      var T_CallServer_ApplyForEntryAsync = StringTable.StringTable.GetString2(2988620);
      var T_CallServer_QueryForEntryResultAsync = StringTable.StringTable.GetString2(2988776);
      script.AppendLine(StringTable.StringTable.GetString2(2988960));
      // The only dynamic text in the script: appPath is inserted between two fixed fragments, so it is
      // empty when there was no HTTP context.
      script.AppendLine(StringTable.StringTable.GetString2(1786222) + appPath + StringTable.StringTable.GetString2(2495508));
      script.AppendLine(StringTable.StringTable.GetString2(2989300));
      script.AppendLine(StringTable.StringTable.GetString2(2989674));
      script.AppendLine(StringTable.StringTable.GetString2(2989892));
      // Each paired line is a prefix, a first-group value, the shared separator fragment 2990098,
      // a second-group value and then a suffix. Only the prefix and suffix ids differ from line to
      // line. This line joins the first entry of each group, and the last line joins the fifteenth
      // entries.
      script.AppendLine(StringTable.StringTable.GetString2(2989924) + T_GetAllUserCerInfo + StringTable.StringTable.GetString2(2990098) + T_CallServer_SyncQuery + StringTable.StringTable.GetString2(1803842));
      script.AppendLine(StringTable.StringTable.GetString2(2990144) + T_GetUserCerInfo + StringTable.StringTable.GetString2(2990098) + T_CallServer_SyncQuerySync + StringTable.StringTable.GetString2(1804108));
      script.AppendLine(StringTable.StringTable.GetString2(2990288) + T_GetUserSckInfo + StringTable.StringTable.GetString2(2990098) + T_CallServer_SyncQueryByKeyValues + StringTable.StringTable.GetString2(1804358));
      script.AppendLine(StringTable.StringTable.GetString2(2990434) + T_GetUserCacheCerInfo + StringTable.StringTable.GetString2(2990098) + T_CallServer_SyncQueryByKeyValuesSync + StringTable.StringTable.GetString2(1804586));
      script.AppendLine(StringTable.StringTable.GetString2(2990564) + T_GetLocalClientVersion + StringTable.StringTable.GetString2(2990098) + T_CallServer_AsyncQuery + StringTable.StringTable.GetString2(1804812));
      script.AppendLine(StringTable.StringTable.GetString2(2990692) + T_GetLocalClientSuperStatus + StringTable.StringTable.GetString2(2990098) + T_CallServer_AsyncQueryAsync + StringTable.StringTable.GetString2(1805048));
      script.AppendLine(StringTable.StringTable.GetString2(2990824) + T_ClearCache + StringTable.StringTable.GetString2(2990098) + T_CallServer_AsyncQueryByKeyValues + StringTable.StringTable.GetString2(1805300));
      script.AppendLine(StringTable.StringTable.GetString2(2990970) + T_GetLocalClientPid + StringTable.StringTable.GetString2(2990098) + T_CallServer_AsyncQueryByKeyValuesAsync + StringTable.StringTable.GetString2(1805548));
      script.AppendLine(StringTable.StringTable.GetString2(2991110) + T_CallServer_SyncPost + StringTable.StringTable.GetString2(2990098) + T_CallServer_AsyncGetResult + StringTable.StringTable.GetString2(1805784));
      script.AppendLine(StringTable.StringTable.GetString2(2991250) + T_CallServer_SyncPostSync + StringTable.StringTable.GetString2(2990098) + T_CallServer_SyncDoWork + StringTable.StringTable.GetString2(1806024));
      script.AppendLine(StringTable.StringTable.GetString2(2991394) + T_CallServer_AsyncPost + StringTable.StringTable.GetString2(2990098) + T_CallServer_SyncDoWorkSync + StringTable.StringTable.GetString2(1806308));
      script.AppendLine(StringTable.StringTable.GetString2(2991586) + T_CallServer_AsyncPostAsync + StringTable.StringTable.GetString2(2990098) + T_CallServer_AsyncDoWork + StringTable.StringTable.GetString2(1806524));
      script.AppendLine(StringTable.StringTable.GetString2(2991726) + T_CallServer_QueryResult + StringTable.StringTable.GetString2(2990098) + T_CallServer_AsyncDoWorkAsync + StringTable.StringTable.GetString2(1806782));
      script.AppendLine(StringTable.StringTable.GetString2(2991902) + T_CallServer_ApplyForEntry + StringTable.StringTable.GetString2(2990098) + T_CallServer_ApplyForEntryAsync + StringTable.StringTable.GetString2(1807018));
      script.AppendLine(StringTable.StringTable.GetString2(2992024) + T_CallServer_QueryForEntryResult + StringTable.StringTable.GetString2(2990098) + T_CallServer_QueryForEntryResultAsync + StringTable.StringTable.GetString2(1807282));
      return script;
    }

    /// <summary>
    /// Takes no input and reads no context, so the same four lines are produced on every call, each
    /// time in a fresh builder.
    /// </summary>
    public override StringBuilder EpClientObj()
    {
      var script = new StringBuilder();
      script.AppendLine(StringTable.StringTable.GetString2(973066));
      script.AppendLine(StringTable.StringTable.GetString2(332520));
      script.AppendLine(StringTable.StringTable.GetString2(1054750));
      script.AppendLine(StringTable.StringTable.GetString2(2992192));
      return script;
    }

    /// <summary>
    /// Keys and values of the three entries all come from the string table, and a new dictionary is
    /// built on each call.
    /// </summary>
    public override Dictionary<string, string> T_SignInfo()
    {
      var signInfo = new Dictionary<string, string>();
      // Dictionary.Add throws ArgumentException on a repeated key, so the three key ids must
      // resolve to distinct strings or this method fails on every call.
      signInfo.Add(StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920));
      signInfo.Add(StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(2992378));
      signInfo.Add(StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(2995518));
      return signInfo;
    }
  }
}
