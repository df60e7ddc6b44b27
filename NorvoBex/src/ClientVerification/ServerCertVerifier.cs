/*
 * Verifies a signature on the server by loading a verifier assembly at runtime and calling it
 * through reflection, and supplies fixed values and markup for the certificate-provider base
 * class. DataVerifyOnServer gets the verifier type from LoadVerifierType, creates one instance,
 * and calls a connect method with a host and port read from app settings. Only if that call
 * returns zero does it call a verify method with the signature, data and certificate. Each outcome
 * is one of two table strings, and any exception inside it, load failures included, is logged and
 * becomes the failure string.
 */
using System;
using System.Windows.Forms;
using System.Text;
using NorvoBex;
using System.Reflection;
using System.Configuration;
using System.Web;
using System.Runtime.CompilerServices;
using CertificateProvider6;

namespace ClientVerification
{
	internal class ServerCertVerifier : CaCertificateProvider3
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 203;
		}

		/// <summary>
		/// Resolves the type again on every call, with nothing cached. Load failures and
		/// type-lookup failures both surface as the library exception with code 0, which
		/// DataVerifyOnServer catches.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Type LoadVerifierType()
		{
			string path = "";
			// A current HttpContext exists only while serving a web request. Without one, the
			// folder of the running executable is used instead.
			if (HttpContext.Current != null)
			{
				path = HttpContext.Current.Server.MapPath(StringTable.StringTable.GetString2(195178));
			}
			else
			{
				path = Application.StartupPath;
			}
			Assembly assembly;
			try
			{
				// No separator is inserted between the folder and the file name, so the appended
				// table string must supply its own. Assembly.LoadFile requires an absolute path.
				assembly = Assembly.LoadFile(path + StringTable.StringTable.GetString2(238442));
			}
			catch
			{
				throw new AlvorioCAException(0, StringTable.StringTable.GetString2(238504), null);
			}
			Type type = assembly.GetType(StringTable.StringTable.GetString2(238620));
			if (type == null)
			{
				throw new AlvorioCAException(0, StringTable.StringTable.GetString2(195378), null);
			}
			return type;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string inData, string signValue, string userCertificate)
		{
			try
			{
				// One instance serves both reflected calls, so the connect call always runs on the
				// same object before verify.
				Type type = LoadVerifierType();
				object verifier = Activator.CreateInstance(type);
				MethodInfo methodInfo = null;
				methodInfo = type.GetMethod(StringTable.StringTable.GetString2(238688));
				if (methodInfo == null)
				{
					throw new AlvorioCAException(0, StringTable.StringTable.GetString2(195378), null);
				}
				string ip = "";
				int port = 0;
				string serverSetting = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)];
				// When the setting equals this table string, the success value is returned at
				// once, and neither the connect call nor the verify call runs.
				if (StringTable.StringTable.GetString2(591794).Equals(serverSetting))
				{
					return StringTable.StringTable.GetString2(69826);
				}
				// If the setting is absent, ip stays "" and port stays 0, and those defaults are
				// passed to the connect call.
				if (ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)] != null)
				{
					serverSetting = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)];
					// The setting must be "host:port". A value with no colon makes hostParts[1] throw,
					// and a non-numeric port makes Convert.ToInt32 throw. Both are caught below
					// and reported as failure.
					string[] hostParts = serverSetting.Split(':');
					ip = hostParts[0];
					port = Convert.ToInt32(hostParts[1]);
				}
				// Invoke matches arguments by position, so this array must agree with the target
				// method's parameter count and types. A mismatch throws and is caught below.
				object[] parameters = new object[4] { ip, port, StringTable.StringTable.GetString2(238726), 80 };
				object connectResult = methodInfo.Invoke(verifier, parameters);
				// Any nonzero code ends the call as a failure, and the verify step is skipped.
				if (Convert.ToInt32(connectResult) != 0)
				{
					WriteLog(NorvoBex.CABase.LogLevel.Debug, StringTable.StringTable.GetString2(2305036) + connectResult.ToString());
					return StringTable.StringTable.GetString2(11324);
				}
				methodInfo = type.GetMethod(StringTable.StringTable.GetString2(80142));
				if (methodInfo == null)
				{
					throw new AlvorioCAException(0, StringTable.StringTable.GetString2(195378), null);
				}
				// inData.Length counts UTF-16 characters, not bytes. A null inData throws here and
				// is reported as failure.
				object[] parameters2 = new object[4] { signValue, inData, inData.Length, userCertificate };
				object verifyResult = methodInfo.Invoke(verifier, parameters2);
				if (Convert.ToInt32(verifyResult) != 0)
				{
					WriteLog(NorvoBex.CABase.LogLevel.Debug, StringTable.StringTable.GetString2(2305074) + verifyResult.ToString());
					return StringTable.StringTable.GetString2(11324);
				}
				return StringTable.StringTable.GetString2(69826);
			}
			catch (Exception ex)
			{
				// Both the message and the stack trace are logged, because the caller receives
				// only the generic failure string.
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2305096) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2305128) + ex.StackTrace);
				return StringTable.StringTable.GetString2(11324);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			// Lines are appended in this fixed order, each followed by a newline. Reordering them
			// changes the emitted script.
			StringBuilder script = new StringBuilder();
			script.AppendLine(StringTable.StringTable.GetString2(1177216));
			script.AppendLine(StringTable.StringTable.GetString2(199042));
			script.AppendLine(StringTable.StringTable.GetString2(1188590));
			script.AppendLine(StringTable.StringTable.GetString2(1189786));
			script.AppendLine(StringTable.StringTable.GetString2(1179660));
			script.AppendLine(StringTable.StringTable.GetString2(1190972));
			script.AppendLine(StringTable.StringTable.GetString2(2305160));
			script.AppendLine(StringTable.StringTable.GetString2(1192432));
			script.AppendLine(StringTable.StringTable.GetString2(1192832));
			script.AppendLine(StringTable.StringTable.GetString2(2305836));
			script.AppendLine(StringTable.StringTable.GetString2(1194408));
			script.AppendLine(StringTable.StringTable.GetString2(1194848));
			script.AppendLine(StringTable.StringTable.GetString2(2306264));
			script.AppendLine(StringTable.StringTable.GetString2(1195612));
			script.AppendLine(StringTable.StringTable.GetString2(1184594));
			script.AppendLine(StringTable.StringTable.GetString2(1184922));
			script.AppendLine(StringTable.StringTable.GetString2(2306636));
			script.AppendLine(StringTable.StringTable.GetString2(1186328));
			script.AppendLine(StringTable.StringTable.GetString2(1197654));
			script.AppendLine(StringTable.StringTable.GetString2(1187604));
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder html = new StringBuilder();
			html.AppendLine(StringTable.StringTable.GetString2(943816));
			html.AppendLine(StringTable.StringTable.GetString2(2307708));
			return html;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			// Returns an empty builder rather than null, so callers can append to it or read it
			// without a null check.
			return new StringBuilder();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool NeedRootCheck()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			return StringTable.StringTable.GetString2(69820);
		}
	}
}
