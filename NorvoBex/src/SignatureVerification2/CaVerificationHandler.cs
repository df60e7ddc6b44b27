/*
 * Checks a signed message against expected plain text through a PayloadCodec session opened to a
 * host and port read from application settings, and builds page script text from StringTable
 * strings. DataVerifyOnServer is the main path: it records the connection, opens the signed input
 * either as a JSON package carrying a tag or as a bare Base64 blob, compares the recovered payload
 * with the expected text, and returns one of two table strings. The EpClient methods only join
 * table strings, adding the current time ticks or the request's application path. Small helpers
 * test JSON shape and decode Base64 text.
 */
using CertificateClient4;
using System;
using System.Runtime.CompilerServices;
using System.Text;
using NorvoBex;
using Sealing;
using ScanRecords;
using Connections;

namespace SignatureVerification2
{
    /// <summary>
    /// Overrides members of CaCertificateProvider3 and keeps two table strings in defaultValues,
    /// which the constructor fills.
    /// </summary>
    internal class CaVerificationHandler : CaCertificateProvider3
    {
        private string[] defaultValues;

        [MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			// Fixed value returned to callers of the base class's CAType.
			return 216;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string d, string e, string i)
		{
			string o;
			// Any exception inside this block is caught below, so callers get a result string
			// rather than an exception.
			try
			{
				o = StringTable.StringTable.GetString2(2308798);
				var port = 50010;
				var signedMessage = i;
				// The settings entry is required: when it is missing, the else branch throws, and
				// the catch turns that into the rejection string.
				if (System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)] != null)
				{
					// The value must look like "host:port", e.g. "srv:9000" gives o = "srv" and
					// port = 9000; without a colon, hostAndPort[1] throws and the result is the
					// rejection string.
					var hostAndPort = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)].Split(':');
                    o = hostAndPort[0];
                    port = Convert.ToInt32(hostAndPort[1]);
				}
				else
				{
					throw new AlvorioCAException(0, StringTable.StringTable.GetString2(254276), null);
				}
				// Registers the connection options before either branch opens a payload.
				PayloadCodec.RecordSession(ConnectionOptions.Create(o, port));
                // Input whose trimmed text starts and ends with matching braces or brackets takes
                // the packaged path; anything else is treated as a bare Base64 blob.
                if (IsJson(i))
                {
                    var signedPackage = Newtonsoft.Json.Linq.JObject.Parse(i);
                    // A missing field makes the indexer yield null, so ToString throws and the
                    // catch returns the rejection string.
                    var packagedSignature = ((object)signedPackage[StringTable.StringTable.GetString2(2316060)]).ToString();
                    var payloadTag = ((object)signedPackage[StringTable.StringTable.GetString2(2316086)]).ToString();
                    var hebcaReturnValue = PayloadCodec.OpenFromBase64(packagedSignature, "", false);
                    // A negative version marks the package as rejected; the string looked up with
                    // 11324 is what every rejection path here and the catch block return.
                    if (Convert.ToInt32(hebcaReturnValue.GetVersion()) < 0)
                    {
                        o = StringTable.StringTable.GetString2(11324);
                        return o;
                    }
                    var payload = hebcaReturnValue.GetPayload();
                    // The payload bytes are decoded with Encoding.Default, so the match with d
                    // depends on the process's default encoding.
                    var payloadText = Encoding.Default.GetString(payload);
                    if (!d.Equals(payloadText))
                    {
                        o = StringTable.StringTable.GetString2(11324);
                        return o;
                    }
                    var bytes = payload;
                    // e is replaced by a fixed table string before decoding, so the caller's value
                    // of e is not used here.
                    e = StringTable.StringTable.GetString2(2316112);
                    var signedData = Convert.FromBase64String(e);
                    // A second open with the payload bytes, the package tag and the decoded data
                    // must also give a non-negative version before the success string is returned.
                    hebcaReturnValue = PayloadCodec.OpenPayloadWithTag(bytes, payloadTag, null, signedData);
                    if (Convert.ToInt32(hebcaReturnValue.GetVersion()) < 0)
                    {
                        o = StringTable.StringTable.GetString2(11324);
                        return o;
                    }
                    o = StringTable.StringTable.GetString2(69826);
                }
				else
				{
					var hebcaReturnValue2 = PayloadCodec.OpenFromBase64(signedMessage, "", false);
					// This branch needs a version above zero, while the JSON branch rejects only
					// negatives: a version of 0 passes there but is rejected here.
					if (hebcaReturnValue2.GetVersion() > 0)
					{
						var signedContent = Encoding.Default.GetString(hebcaReturnValue2.GetPayload());
						if (d.Equals(signedContent))
						{
							o = StringTable.StringTable.GetString2(69826);
						}
						else
						{
							o = StringTable.StringTable.GetString2(11324);
						}
					}
					else
					{
						o = StringTable.StringTable.GetString2(11324);
					}
				}
			}
			catch (Exception ex)
			{
				// Logs the message and stack trace, then falls back to the rejection string.
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3005158) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3005192) + ex.StackTrace);
				o = StringTable.StringTable.GetString2(11324);
			}
			return o;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private string DecodeBase64WithEncoding(string d, string e)
		{
			var decoded = "";
			// Decoding runs outside the try, so malformed Base64 throws to the caller; only an
			// unknown encoding name falls back to returning e unchanged.
			var bytes = Convert.FromBase64String(e);
			try
			{
				decoded = Encoding.GetEncoding(d).GetString(bytes);
			}
			catch
			{
				decoded = e;
			}
			return decoded;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string DecodeBase64Utf8(string d)
		{
			// Null or empty input returns an empty string instead of calling FromBase64String.
			if (d == null || d == "")
			{
				return "";
			}
			var bytes = Convert.FromBase64String(d);
			return Encoding.UTF8.GetString(bytes);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsJson(string d)
		{
			var result = false;
			if (!string.IsNullOrEmpty(d))
			{
				// Only carriage returns, line feeds and spaces are trimmed; a leading tab makes
				// the check fail. Example: " {a}\n" trims to "{a}" and gives true, while "{"
				// (length 1) and "{]" give false.
				d = d.Trim(new[]
				{
					'\r',
					'\n',
					' '
				});
				if (d.Length > 1)
				{
					var firstChar = d[0];
					var lastChar = d[d.Length - 1];
					result = ((firstChar == '{' && lastChar == '}') || (firstChar == '[' && lastChar == ']'));
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			// Captured once, so the value changes on each call and is embedded in the last-but-one
			// line of the script.
			long ticks = DateTime.Now.Ticks;
			var script = new StringBuilder();
			script.AppendLine(StringTable.StringTable.GetString2(195938));
			script.AppendLine(StringTable.StringTable.GetString2(196114));
			script.AppendLine(StringTable.StringTable.GetString2(196562));
			script.AppendLine(StringTable.StringTable.GetString2(197216));
			script.AppendLine(StringTable.StringTable.GetString2(197914));
			script.AppendLine(StringTable.StringTable.GetString2(198626));
			script.AppendLine(StringTable.StringTable.GetString2(2318208));
			script.AppendLine(StringTable.StringTable.GetString2(2318860));
			script.AppendLine(StringTable.StringTable.GetString2(199042));
			script.AppendLine(StringTable.StringTable.GetString2(199270));
			script.AppendLine(StringTable.StringTable.GetString2(199726));
			script.AppendLine(StringTable.StringTable.GetString2(200182));
			script.AppendLine(StringTable.StringTable.GetString2(200554));
			script.AppendLine(StringTable.StringTable.GetString2(3005222));
			script.AppendLine(StringTable.StringTable.GetString2(201414));
			script.AppendLine(StringTable.StringTable.GetString2(201698));
			script.AppendLine(StringTable.StringTable.GetString2(202042));
			script.AppendLine(StringTable.StringTable.GetString2(202726));
			script.AppendLine(StringTable.StringTable.GetString2(2310162));
			script.AppendLine(StringTable.StringTable.GetString2(2310616));
			script.AppendLine(StringTable.StringTable.GetString2(203866));
			script.AppendLine(StringTable.StringTable.GetString2(204302));
			script.AppendLine(StringTable.StringTable.GetString2(204862));
			script.AppendLine(StringTable.StringTable.GetString2(205220));
			script.AppendLine(StringTable.StringTable.GetString2(102530));
			// The ticks value sits between two table strings on a single line.
			script.AppendLine(StringTable.StringTable.GetString2(2320086) + ticks.ToString() + StringTable.StringTable.GetString2(3005706));
			script.AppendLine(StringTable.StringTable.GetString2(3005922));
			return script;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			// Two fixed table strings, with no per-call values.
			var script = new StringBuilder();
			script.AppendLine(StringTable.StringTable.GetString2(206034));
			script.AppendLine(StringTable.StringTable.GetString2(206252));
			return script;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			// Needs HttpContext.Current, so this only works inside an ASP.NET request; outside one
			// it throws a NullReferenceException.
			var applicationPath = System.Web.HttpContext.Current.Request.ApplicationPath;
			var basePath = applicationPath + StringTable.StringTable.GetString2(188912);
			var script = new StringBuilder();
			// Each of the four lines wraps basePath in the same prefix and a different suffix.
			script.AppendLine(StringTable.StringTable.GetString2(188918) + basePath + StringTable.StringTable.GetString2(3006396));
			script.AppendLine(StringTable.StringTable.GetString2(188918) + basePath + StringTable.StringTable.GetString2(1648164));
			script.AppendLine(StringTable.StringTable.GetString2(188918) + basePath + StringTable.StringTable.GetString2(3006464));
			script.AppendLine(StringTable.StringTable.GetString2(188918) + basePath + StringTable.StringTable.GetString2(3006524));
			return script;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public CaVerificationHandler()
		{
			// Filled with two table strings when each instance is built.
			defaultValues = new[]
			{
				StringTable.StringTable.GetString2(209538),
				StringTable.StringTable.GetString2(209576)
			};
		}
	}
}
