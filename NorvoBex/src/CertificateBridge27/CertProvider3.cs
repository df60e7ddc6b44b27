/*
 * Adapts a COM signing component to the NorvoBex.CommonCA contract. CAInit creates that component
 * late-bound from a class ID, and every certificate query, signature, verification, session-key
 * encryption and decryption reaches it through reflection calls, with method names and fixed
 * arguments read from the string table. CAInit must run before the signer-based methods, since
 * only it and DataVerifyOnServer create signer. CertInit then caches the readiness flag and
 * certificate info that SignData and GetEncryptSK reuse. Device serial reads and PIN checks use
 * Windows Forms controls created per call, and RenewalKey drives separate COM objects across
 * calls, with type 1 storing a value in renewalRequest that type 2 sends back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Windows.Forms;
using AxIWEBOALib;
using AxOCXTOCHENLib;
using CaContracts;
using Newtonsoft.Json.Linq;

namespace CertificateBridge27
{
	internal class CertProvider3 : NorvoBex.CommonCA
	{
		
		/// <summary>
		/// Two-element array of empty strings set by the constructor and returned as is by
		/// GetProgID.
		/// </summary>
		private string[] progIds;

		
		/// <summary>
		/// Null until CAInit, and null again after CAClose. Methods that call into it catch the
		/// resulting exception and return their fallback value.
		/// </summary>
		private object signer;

		
		/// <summary>
		/// Recreated from a second class ID on every RenewalKey call of type 1 or 2, so no COM
		/// state carries from one call to the next.
		/// </summary>
		private object renewalClient;

		
		/// <summary>
		/// Created from a third class ID by RenewalKey type 3.
		/// </summary>
		private object updateClient;

		
		/// <summary>
		/// Written by RenewalKey type 1 and read by type 2, which passes it to both install calls.
		/// Type 1 clears it first, so a type 1 that fails leaves it empty.
		/// </summary>
		private string renewalRequest;

		
		/// <summary>
		/// Caches the readiness call's result so that SignData repeats the call only while it is
		/// false. CAClose resets it.
		/// </summary>
		private bool isReady;

		
		/// <summary>
		/// Filled by CertInit from the signer's certificate query. GetEncryptSK fetches it again
		/// only when it is still empty.
		/// </summary>
		private string certificateInfo;

		
		/// <summary>
		/// Starts the string state as empty strings rather than null, so the IsNullOrEmpty checks
		/// in later calls see a defined value.
		/// </summary>
		public CertProvider3()
		{
			progIds = new string[2] { "", "" };
			renewalRequest = "";
			certificateInfo = "";
		}

		
		
		public override int CAType()
		{
			return 68;
		}

		
		
		public override string[] GetProgID()
		{
			return progIds;
		}

		
		
		/// <summary>
		/// Resolves the COM class from the string-table class ID and instantiates it into signer.
		/// It returns 1 on success. Any failure, such as an unregistered class or a malformed GUID
		/// string, is logged and returns 0, and signer keeps its previous value.
		/// </summary>
		public override int CAInit(int d)
		{
			try
			{
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(178300)));
				signer = Activator.CreateInstance(typeFromCLSID);
				return 1;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(178376) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(178406) + ex.StackTrace);
				return 0;
			}
		}

		
		
		/// <summary>
		/// Drops the references and resets isReady. updateClient is left as it is.
		/// </summary>
		public override void CAClose()
		{
			signer = null;
			renewalClient = null;
			isReady = false;
		}

		
		
		/// <summary>
		/// Runs three signer calls in a fixed order: a call with a fixed string whose result is
		/// dropped, then the readiness call cached in isReady, then the certificate query stored in
		/// certificateInfo. A failure at any step skips the rest, logs, and returns 0, while fields
		/// set by earlier steps keep their new values.
		/// </summary>
		public override int CertInit(int type, string vpath, string pwd)
		{
			try
			{
				// If this call returns null, ToString throws and CertInit returns 0 before the
				// readiness flag is fetched.
				signer.GetType().InvokeMember(StringTable.StringTable.GetString2(178432), BindingFlags.InvokeMethod, null, signer, new object[1] { StringTable.StringTable.GetString2(178462) }).ToString();
				// Convert.ToBoolean accepts a bool, a number (nonzero is true) or the strings
				// "True"/"False". Any other string throws and ends in the catch.
				isReady = Convert.ToBoolean(signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94136), BindingFlags.InvokeMethod, null, signer, new object[3] { "", "", "" }));
				certificateInfo = signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, signer, new object[3] { "", "", "" }).ToString();
				return 1;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(178522) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(178406) + ex.StackTrace);
				return 0;
			}
		}

		
		
		/// <summary>
		/// The certificate getters share one signer method and differ only in the string-table
		/// selector they pass. On failure each one logs and returns an empty string.
		/// </summary>
		public override string GetCertSN()
		{
			try
			{
				return signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, signer, new object[1] { StringTable.StringTable.GetString2(81956) }).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(178552) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(178406) + ex.StackTrace);
				return "";
			}
		}

		
		
		/// <summary>
		/// Keeps the text after the first '@' and before any second one, so "a@b@c" gives "b". A
		/// value with no '@' throws IndexOutOfRangeException, which is logged and becomes an empty
		/// string.
		/// </summary>
		public override string GetCertUnitName()
		{
			try
			{
				return signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, signer, new object[1] { StringTable.StringTable.GetString2(94336) }).ToString().Split('@')[1];
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(178586) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(178406) + ex.StackTrace);
				return "";
			}
		}

		
		
		public override string GetCertValidDate()
		{
			try
			{
				return signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, signer, new object[1] { StringTable.StringTable.GetString2(169374) }).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(178622) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(178406) + ex.StackTrace);
				return "";
			}
		}

		
		
		public override string GetCertDN(string dntype)
		{
			try
			{
				return signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, signer, new object[1] { StringTable.StringTable.GetString2(94454) }).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(178660) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(178406) + ex.StackTrace);
				return "";
			}
		}

		
		
		/// <summary>
		/// Hosts a new control on a new Form between BeginInit and EndInit so the wrapped control
		/// gets created, then calls ReadSerial with 4. A null or empty serial comes back as "", so
		/// callers never see null. Exceptions are rethrown to the caller instead of being logged,
		/// and the finally disposes the control on every path.
		/// </summary>
		public override string GetDeviceNum()
		{
			AxOcxToChen axOcxToChen = null;
			try
			{
				axOcxToChen = new AxOcxToChen();
				axOcxToChen.BeginInit();
				Form form = new Form();
				form.Controls.Add(axOcxToChen);
				axOcxToChen.EndInit();
				string serial = axOcxToChen.ReadSerial(4);
				if (string.IsNullOrEmpty(serial))
				{
					return "";
				}
				return serial;
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				axOcxToChen?.Dispose();
			}
		}

		
		
		/// <summary>
		/// RenewalKey type 1 turns this result into UTF-8 bytes for X509Certificate2, so the text
		/// must be something that constructor can parse. GetCertEncrypt sends the same selector to
		/// a different signer method.
		/// </summary>
		public override string GetCertConext()
		{
			try
			{
				return signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, signer, new object[1] { StringTable.StringTable.GetString2(94510) }).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(178698) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(178406) + ex.StackTrace);
				return "";
			}
		}

		
		
		/// <summary>
		/// The readiness result is stored for later calls, and signing then passes data, a fixed
		/// string-table option and false. On failure the log entry also carries the input data, and
		/// the empty return value is the only failure signal callers get.
		/// </summary>
		public override string SignData(string data, short Ctidx)
		{
			try
			{
				if (!isReady)
				{
					isReady = Convert.ToBoolean(signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94136), BindingFlags.InvokeMethod, null, signer, new object[3] { "", "", "" }));
				}
				return signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94574), BindingFlags.InvokeMethod, null, signer, new object[3]
				{
					data,
					StringTable.StringTable.GetString2(94602),
					false
				}).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(178738) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(178406) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
				return "";
			}
		}

		
		
		/// <summary>
		/// Verifies by passing cert, the fixed string that RenewalKey names hashAlgorithm, and
		/// oriValue to the signer. A true result returns string-table entry 11324. A false result,
		/// or any exception (logged with all three inputs), returns entry 69826.
		/// </summary>
		public override string DataVerify(string oriValue, string signdata, string cert, short Ctidx, string SN, short SourceIdx, short Mode)
		{
			try
			{
				if (Convert.ToBoolean(signer.GetType().InvokeMember(StringTable.StringTable.GetString2(169562), BindingFlags.InvokeMethod, null, signer, new object[3] { cert, StringTable.StringTable.GetString2(169840), oriValue })))
				{
					return StringTable.StringTable.GetString2(11324);
				}
				return StringTable.StringTable.GetString2(69826);
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(178762) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(178406) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + oriValue + StringTable.StringTable.GetString2(94774) + signdata + StringTable.StringTable.GetString2(94796) + cert);
				return StringTable.StringTable.GetString2(69826);
			}
		}

		
		
		/// <summary>
		/// Creates signer itself when it is null, so this works without CAInit, and the new object
		/// stays in signer for later calls. A true verification returns entry 69826. A false result
		/// returns 11324, and so does an exception, which is written through WriteLog at Error
		/// level.
		/// </summary>
		public override string DataVerifyOnServer(string oriValue, string signdata, string cert)
		{
			try
			{
				if (signer == null)
				{
					Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(178300)));
					signer = Activator.CreateInstance(typeFromCLSID);
				}
				if (Convert.ToBoolean(signer.GetType().InvokeMember(StringTable.StringTable.GetString2(169562), BindingFlags.InvokeMethod, null, signer, new object[3]
				{
					cert,
					StringTable.StringTable.GetString2(169840),
					oriValue
				})))
				{
					return StringTable.StringTable.GetString2(69826);
				}
				return StringTable.StringTable.GetString2(11324);
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(178786) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(178406) + ex.StackTrace);
				return StringTable.StringTable.GetString2(11324);
			}
		}

		
		
		public override string GetCertEncrypt()
		{
			try
			{
				return signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94850), BindingFlags.InvokeMethod, null, signer, new object[1] { StringTable.StringTable.GetString2(94510) }).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(178816) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(178406) + ex.StackTrace);
				return "";
			}
		}

		
		
		/// <summary>
		/// Chooses the key source by whether filepath exists. With a file, the peer key text is
		/// read, four string-table substrings are stripped from it, and it is passed to a
		/// four-argument signer method with the fixed string, data and a trailing option. With no
		/// file, a two-argument signer method gets data and the same option. Each branch first logs
		/// which path it took, and both return "" on a signer failure.
		/// </summary>
		public override string GetEncryptSK(string data, string filepath)
		{
			// File.Exists returns false for a null, empty or invalid path instead of throwing, so
			// those inputs take the second branch.
			if (File.Exists(filepath))
			{
				ShowLog(StringTable.StringTable.GetString2(178856));
				// The file read sits outside the try, so I/O errors here propagate to the caller.
				string strPeerPubKey = File.ReadAllText(filepath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
				strPeerPubKey = strPeerPubKey.Replace(StringTable.StringTable.GetString2(80340), "");
				strPeerPubKey = strPeerPubKey.Replace(StringTable.StringTable.GetString2(80346), "");
				try
				{
					return signer.GetType().InvokeMember(StringTable.StringTable.GetString2(169776), BindingFlags.InvokeMethod, null, signer, new object[4] { strPeerPubKey, StringTable.StringTable.GetString2(169840), data, StringTable.StringTable.GetString2(95072) }).ToString();
				}
				catch (Exception ex)
				{
					ShowLog(StringTable.StringTable.GetString2(178886) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(178406) + ex.StackTrace);
					return "";
				}
			}
			ShowLog(StringTable.StringTable.GetString2(178918));
			try
			{
				// Refetched only when empty, for example when CertInit was skipped or failed
				// before its third call.
				if (string.IsNullOrEmpty(certificateInfo))
				{
					certificateInfo = signer.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, signer, new object[3] { "", "", "" }).ToString();
				}
				return signer.GetType().InvokeMember(StringTable.StringTable.GetString2(95022), BindingFlags.InvokeMethod, null, signer, new object[2] { data, StringTable.StringTable.GetString2(95072) }).ToString();
			}
			catch (Exception ex2)
			{
				ShowLog(StringTable.StringTable.GetString2(178948) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(178406) + ex2.StackTrace);
				return "";
			}
		}

		
		
		/// <summary>
		/// Passes data together with the same fixed string that verification and encryption use.
		/// Any failure is logged and gives an empty string.
		/// </summary>
		public override string GetDecryptSK(string data)
		{
			try
			{
				return signer.GetType().InvokeMember(StringTable.StringTable.GetString2(95170), BindingFlags.InvokeMethod, null, signer, new object[2] { data, StringTable.StringTable.GetString2(169840) }).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(178980) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(178406) + ex.StackTrace);
				return "";
			}
		}

		
		
		/// <summary>
		/// Builds a client script from fifteen string-table lines, each followed by a newline. Only
		/// the eighth line is parameterised: it wraps setupPath, which comes from the app setting,
		/// or from a string-table default when the setting is missing or empty.
		/// </summary>
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			string setupPath = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(179008)];
			if (string.IsNullOrEmpty(setupPath))
			{
				setupPath = StringTable.StringTable.GetString2(179044);
			}
			script.AppendLine(StringTable.StringTable.GetString2(180172));
			script.AppendLine(StringTable.StringTable.GetString2(180634));
			script.AppendLine(StringTable.StringTable.GetString2(181168));
			script.AppendLine(StringTable.StringTable.GetString2(181698));
			script.AppendLine(StringTable.StringTable.GetString2(182224));
			script.AppendLine(StringTable.StringTable.GetString2(182754));
			script.AppendLine(StringTable.StringTable.GetString2(183298));
			script.AppendLine(StringTable.StringTable.GetString2(183854) + setupPath + StringTable.StringTable.GetString2(184110));
			script.AppendLine(StringTable.StringTable.GetString2(184576));
			script.AppendLine(StringTable.StringTable.GetString2(185108));
			script.AppendLine(StringTable.StringTable.GetString2(185890));
			script.AppendLine(StringTable.StringTable.GetString2(186670));
			script.AppendLine(StringTable.StringTable.GetString2(187332));
			script.AppendLine(StringTable.StringTable.GetString2(187970));
			script.AppendLine(StringTable.StringTable.GetString2(188394));
			return script;
		}

		
		
		public override StringBuilder EpClientObj()
		{
			return new StringBuilder();
		}

		
		
		public override string EpClientAxdName()
		{
			return "";
		}

		
		
		public override string ZhengShuType()
		{
			return StringTable.StringTable.GetString2(69820);
		}

		
		
		/// <summary>
		/// Needs a live ASP.NET request, because HttpContext.Current is null outside one and
		/// reading Request would then throw. ApplicationPath is the virtual root, such as "/app",
		/// and a fixed suffix is appended to it before the result is wrapped in one script line.
		/// </summary>
		public override StringBuilder EpClientJS4JS()
		{
			StringBuilder script = new StringBuilder();
			string scriptPath = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912);
			script.AppendLine(StringTable.StringTable.GetString2(188918) + scriptPath + StringTable.StringTable.GetString2(188994));
			return script;
		}

		
		
		/// <summary>
		/// Tries two PIN checks on a newly hosted control: first with 37 and an empty third
		/// argument, then with 19 and the fixed string CertInit also passes. It returns 1 if either
		/// check reports 1 and 0 if neither does. An exception returns 2, so callers can tell a
		/// rejected PIN from a failed check.
		/// </summary>
		public override int CheckUserPin(string pin)
		{
			AxDocEdit axDocEdit = null;
			Form form = null;
			try
			{
				axDocEdit = new AxDocEdit();
				form = new Form();
				axDocEdit.BeginInit();
				form.Controls.Add(axDocEdit);
				axDocEdit.EndInit();
				if (axDocEdit.CheckUserPin(37, pin, "") == 1)
				{
					return 1;
				}
				if (axDocEdit.CheckUserPin(19, pin, StringTable.StringTable.GetString2(178462)) == 1)
				{
					return 1;
				}
				return 0;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(189062) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(178406) + ex.StackTrace);
				return 2;
			}
			finally
			{
				// Runs on every path, closing the form before the control is disposed.
				form?.Close();
				axDocEdit?.Dispose();
			}
		}

		
		
		/// <summary>
		/// Same hosting sequence as GetDeviceNum, but registers license on the control before
		/// reading the serial. Failures are logged before being rethrown.
		/// </summary>
		public override string GetDeviceNumWithLic(string license)
		{
			AxOcxToChen axOcxToChen = null;
			try
			{
				axOcxToChen = new AxOcxToChen();
				axOcxToChen.BeginInit();
				Form form = new Form();
				form.Controls.Add(axOcxToChen);
				axOcxToChen.EndInit();
				axOcxToChen.XSAddAboutLicense(license);
				string serial = axOcxToChen.ReadSerial(4);
				if (string.IsNullOrEmpty(serial))
				{
					return "";
				}
				return serial;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(189090) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(178406) + ex.StackTrace);
				throw ex;
			}
			finally
			{
				axOcxToChen?.Dispose();
			}
		}

		
		
		public override int GetCerType()
		{
			return 1;
		}

		
		
		/// <summary>
		/// Builds a new three-entry dictionary on each call, so callers can change it without
		/// affecting later results.
		/// </summary>
		public override Dictionary<string, string> T_SignInfo()
		{
			return new Dictionary<string, string>
			{
				{
					StringTable.StringTable.GetString2(122908),
					StringTable.StringTable.GetString2(122920)
				},
				{
					StringTable.StringTable.GetString2(122932),
					StringTable.StringTable.GetString2(189128)
				},
				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(190924)
				}
			};
		}

		
		
		/// <summary>
		/// Renewal is split by type. Type 1 sets up a new client with 256 and a password, sets the
		/// hash, builds a request from the current certificate's subject, returns that request and
		/// stores a second value. Type 2 installs the issued data using that stored value and
		/// returns entry 11324. Type 3 runs an update through another COM object. A failed COM step
		/// logs the client's error text and returns "", any other type returns "", and exceptions
		/// outside the JSON parsing propagate.
		/// </summary>
		public override string RenewalKey(int type, string jsonCert)
		{
			string result = "";
			switch (type)
			{
			case 1:
			{
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(193312)));
				renewalClient = Activator.CreateInstance(typeFromCLSID);
				string password = "";
				renewalRequest = "";
				// The password falls back to the fixed string 178462 in four cases: jsonCert is
				// empty, the key is missing (the indexer gives null and ToString throws), the JSON
				// is malformed, or the value is empty.
				if (!string.IsNullOrEmpty(jsonCert))
				{
					try
					{
						password = JObject.Parse(jsonCert)[StringTable.StringTable.GetString2(74872)].ToString();
						if (password == "")
						{
							password = StringTable.StringTable.GetString2(178462);
						}
					}
					catch (Exception)
					{
						password = StringTable.StringTable.GetString2(178462);
					}
				}
				else
				{
					password = StringTable.StringTable.GetString2(178462);
				}
				string hashAlgorithm = StringTable.StringTable.GetString2(169840);
				// Each client step returns a boolean. On false, the client's error query is called
				// and its result is appended to the log.
				if (!Convert.ToBoolean(renewalClient.GetType().InvokeMember(StringTable.StringTable.GetString2(193388), BindingFlags.InvokeMethod, null, renewalClient, new object[2] { 256, password })))
				{
					object error = renewalClient.GetType().InvokeMember(StringTable.StringTable.GetString2(193422), BindingFlags.InvokeMethod, null, renewalClient, null);
					ShowLog(StringTable.StringTable.GetString2(193458) + error);
					return "";
				}
				if (!Convert.ToBoolean(renewalClient.GetType().InvokeMember(StringTable.StringTable.GetString2(193520), BindingFlags.InvokeMethod, null, renewalClient, new object[1] { hashAlgorithm })))
				{
					object error = renewalClient.GetType().InvokeMember(StringTable.StringTable.GetString2(193422), BindingFlags.InvokeMethod, null, renewalClient, null);
					ShowLog(StringTable.StringTable.GetString2(193564) + error);
					return "";
				}
				string certContent = GetCertConext();
				// Only the subject is used. A parse failure here is not caught and propagates.
				X509Certificate2 x509Certificate = new X509Certificate2(Encoding.UTF8.GetBytes(certContent));
				string subject = x509Certificate.Subject;
				string request = renewalClient.GetType().InvokeMember(StringTable.StringTable.GetString2(193636), BindingFlags.InvokeMethod, null, renewalClient, new object[3] { subject, 2, 0 }).ToString();
				if (string.IsNullOrEmpty(request))
				{
					object error = renewalClient.GetType().InvokeMember(StringTable.StringTable.GetString2(193422), BindingFlags.InvokeMethod, null, renewalClient, null);
					ShowLog(StringTable.StringTable.GetString2(193692) + error);
					return "";
				}
				// A second, parameterless call gives the value kept for type 2. Both this value
				// and the request must be non-empty for type 1 to succeed.
				renewalRequest = renewalClient.GetType().InvokeMember(StringTable.StringTable.GetString2(193776), BindingFlags.InvokeMethod, null, renewalClient, null).ToString();
				if (string.IsNullOrEmpty(renewalRequest))
				{
					object error = renewalClient.GetType().InvokeMember(StringTable.StringTable.GetString2(193422), BindingFlags.InvokeMethod, null, renewalClient, null);
					ShowLog(StringTable.StringTable.GetString2(193814) + error);
					return "";
				}
				result = request;
				break;
			}
			// Depends on an earlier type 1 on the same instance, because only renewalRequest
			// carries over, and renewalClient is created anew here.
			case 2:
			{
				Type typeFromCLSID2 = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(193312)));
				renewalClient = Activator.CreateInstance(typeFromCLSID2);
				string password = string.Empty;
				string certValue = "";
				string envelopeValue = "";
				string keyValue = "";
				if (!string.IsNullOrEmpty(jsonCert))
				{
					try
					{
						JObject certJson = JObject.Parse(jsonCert);
						password = certJson[StringTable.StringTable.GetString2(74872)].ToString();
						// Any exception in these reads resets password to the default, even if it
						// was already read. For example, JSON with a password and cert but no
						// envelope key leaves envelopeValue and keyValue empty and password at the
						// fallback.
						certValue = certJson[StringTable.StringTable.GetString2(193880)].ToString();
						envelopeValue = certJson[StringTable.StringTable.GetString2(193928)].ToString();
						keyValue = certJson[StringTable.StringTable.GetString2(193982)].ToString();
						if (password == "")
						{
							password = StringTable.StringTable.GetString2(178462);
						}
					}
					catch (Exception)
					{
						password = StringTable.StringTable.GetString2(178462);
					}
				}
				else
				{
					password = StringTable.StringTable.GetString2(178462);
				}
				string hashAlgorithm = StringTable.StringTable.GetString2(169840);
				if (!Convert.ToBoolean(renewalClient.GetType().InvokeMember(StringTable.StringTable.GetString2(193388), BindingFlags.InvokeMethod, null, renewalClient, new object[2] { 256, password })))
				{
					object error = renewalClient.GetType().InvokeMember(StringTable.StringTable.GetString2(193422), BindingFlags.InvokeMethod, null, renewalClient, null);
					ShowLog(StringTable.StringTable.GetString2(193458) + error);
					return "";
				}
				if (!Convert.ToBoolean(renewalClient.GetType().InvokeMember(StringTable.StringTable.GetString2(193520), BindingFlags.InvokeMethod, null, renewalClient, new object[1] { hashAlgorithm })))
				{
					object error = renewalClient.GetType().InvokeMember(StringTable.StringTable.GetString2(193422), BindingFlags.InvokeMethod, null, renewalClient, null);
					ShowLog(StringTable.StringTable.GetString2(193564) + error);
					return "";
				}
				if (!Convert.ToBoolean(renewalClient.GetType().InvokeMember(StringTable.StringTable.GetString2(194032), BindingFlags.InvokeMethod, null, renewalClient, new object[3] { 2, certValue, renewalRequest })))
				{
					object error = renewalClient.GetType().InvokeMember(StringTable.StringTable.GetString2(193422), BindingFlags.InvokeMethod, null, renewalClient, null);
					ShowLog(StringTable.StringTable.GetString2(194074) + error);
					return "";
				}
				if (!Convert.ToBoolean(renewalClient.GetType().InvokeMember(StringTable.StringTable.GetString2(194144), BindingFlags.InvokeMethod, null, renewalClient, new object[4] { keyValue, envelopeValue, renewalRequest, 3 })))
				{
					object error = renewalClient.GetType().InvokeMember(StringTable.StringTable.GetString2(193422), BindingFlags.InvokeMethod, null, renewalClient, null);
					ShowLog(StringTable.StringTable.GetString2(194192) + error);
					return "";
				}
				return StringTable.StringTable.GetString2(11324);
			}
			case 3:
			{
				Type typeFromCLSID3 = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(194268)));
				updateClient = Activator.CreateInstance(typeFromCLSID3);
				int cTType = 0;
				string certInfo = "";
				try
				{
					// Parsed with no empty check. An empty, null or malformed jsonCert ends in the
					// catch with certInfo still empty.
					JObject certJson = JObject.Parse(jsonCert);
					certInfo = certJson[StringTable.StringTable.GetString2(194344)].ToString();
					cTType = Convert.ToInt32(certJson[StringTable.StringTable.GetString2(194354)].ToString());
				}
				catch (Exception)
				{
					// If only the type key is missing or not numeric, certInfo keeps its value
					// while cTType becomes 1.
					cTType = 1;
				}
				updateClient.GetType().InvokeMember(StringTable.StringTable.GetString2(194376), BindingFlags.InvokeMethod, null, updateClient, new object[1] { certInfo });
				object updateResult = updateClient.GetType().InvokeMember(StringTable.StringTable.GetString2(194406), BindingFlags.InvokeMethod, null, updateClient, new object[4] { StringTable.StringTable.GetString2(194436), 1, cTType, "" });
				// Success means the result text equals entry 69826, which the method turns into
				// entry 11324. Any other result is logged and gives "".
				if (updateResult.ToString() == StringTable.StringTable.GetString2(69826))
				{
					return StringTable.StringTable.GetString2(11324);
				}
				ShowLog(StringTable.StringTable.GetString2(194456) + updateResult);
				return "";
			}
			}
			return result;
		}
	}
}
