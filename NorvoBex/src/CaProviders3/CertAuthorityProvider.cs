/*
 * Adapts a certificate engine, reached as a COM object, to the CommonCA provider contract. CAInit
 * creates the engine from a class ID and keeps it in certEngine, and almost every other member
 * drives that single object through late-bound InvokeMember calls. Most certificate reads, signing
 * and local verification first call EnsureLoggedIn, which may run an open-and-login sequence that
 * includes a modal PIN dialog. Each public operation catches its own exceptions, logs message and
 * stack trace, and returns an empty string, 0 or a fixed string-table status instead.
 * DataVerifyOnServer is the exception: it skips the engine and calls a web service configured in
 * appSettings.
 */
using System;
using System.Text;
using System.Configuration;
using System.IO;
using System.Web;
using System.Collections.Generic;
using System.Windows.Forms;
using CaContracts;
using NorvoBex;
using NorvoBex.AGWServiceMELRILIX;

namespace CaProviders3
{
	/// <summary>
	/// Engine state lives in certEngine. It is null until CAInit succeeds and again after CAClose,
	/// so CAInit must run before any method that touches the engine.
	/// </summary>
	internal class CertAuthorityProvider : NorvoBex.CommonCA
	{
		public CertAuthorityProvider()
		{
			// GetProgID returns this same array instance rather than a copy, so a caller that
			// writes into it changes what later callers see.
			progIds = new string[]
			{
				"",
				""
			};
		}

		public override int CAType()
		{
			// Fixed code returned on every call. Nothing in this class reads it.
			return 94;
		}

		public override string[] GetProgID()
		{
			return progIds;
		}

		/// <summary>
		/// The argument is not read. Returns 1 once the engine object exists. If GUID parsing, type
		/// lookup or instantiation throws, it returns 0 and leaves certEngine unchanged, because
		/// the assignment only runs after CreateInstance returns.
		/// </summary>
		public override int CAInit(int i)
		{
			int result;
			try
			{
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(427234)));
				certEngine = Activator.CreateInstance(typeFromCLSID);
				result = 1;
			}
			catch (Exception ex)
			{
				// Every catch block in the class uses this log shape: a per-method prefix, the
				// message, a newline, the shared 427338 label and the stack trace.
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(427310) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(427338) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		public override void CAClose()
		{
			// Dropping the reference makes later engine calls throw NullReferenceException inside
			// each method's try block, so they return their failure value rather than crash.
			certEngine = null;
		}

		/// <summary>
		/// All three arguments are ignored. It passes 0, so the login sequence only runs when the
		/// engine's state query asks for it. EnsureLoggedIn has no catch of its own, and its
		/// exceptions surface here as 0.
		/// </summary>
		public override int CertInit(int i, string s, string s1)
		{
			int result;
			try
			{
				if (this.EnsureLoggedIn(0))
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(427362) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(427338) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Passing i == 1 forces the full sequence even when the first query returns 0. With any
		/// other value, a zero result returns true after that single engine call. The method does
		/// not catch, so engine or dialog exceptions reach the caller.
		/// </summary>
		public bool EnsureLoggedIn(int i)
		{
			// The state query is called with 2, and its result is converted with Convert.ToInt32.
			// A nonzero result, or i == 1, enters the sequence below.
			if (Convert.ToInt32(this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(427390), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[]
			{
				2,
			})) != 0 || i == 1)
			{
				// The member called here is also called before the later failure returns. The
				// sequence therefore starts with it, and the device-status and PIN failure paths
				// end with it again.
				this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[0]);
				// The returned object is kept as is. Only its Int32 conversion is range-checked,
				// and the original object is what gets passed on.
				object obj = this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(427448), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[0]);
				// A negative value shows a message and stops. Zero or positive continues. A null
				// result converts to 0 and continues.
				if (Convert.ToInt32(obj) < 0)
				{
					base.ShowLog(StringTable.StringTable.GetString2(427486));
					return false;
				}
				this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(427508), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[]
				{
					obj
				});
				this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(427548), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[0]);
				// Any nonzero value from this query aborts the login and returns false.
				if (Convert.ToInt32(this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[0])) != 0)
				{
					this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[0]);
					return false;
				}
				// ShowDialog is modal and blocks the calling thread until the window closes, so
				// this path needs a thread that can host Windows Forms UI.
				PinDialogs.PinDialog pinDialog = new PinDialogs.PinDialog();
				pinDialog.ShowDialog();
				string pin = pinDialog.GetPin();
				// Login succeeds only when the engine's result, as a string, equals string-table
				// entry 69826. Any other text, for example a different status code, takes the
				// failure path below.
				if (this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(427602), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[]
				{
					2,
					pin
				}).ToString() == StringTable.StringTable.GetString2(69826))
				{
					return true;
				}
				this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[0]);
				base.ShowLog(StringTable.StringTable.GetString2(427626));
				return false;
			}
			return true;
		}

		/// <summary>
		/// The reads below proceed whatever EnsureLoggedIn returns. An exception from it or from
		/// the engine yields an empty string.
		/// </summary>
		public override string GetCertSN()
		{
			string result;
			try
			{
				this.EnsureLoggedIn(0);
				// The (427672, 7) selection is the certificate used by GetCertSN, GetCertUnitName,
				// GetCertConext and SignData. GetCertValidDate, GetCertEncrypt and GetEncryptSK
				// use (427862, 8) instead.
				object cert = this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[]
				{
					StringTable.StringTable.GetString2(427672),
					7
				});
				object serialSuffix = this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[]
				{
					cert,
					2,
					StringTable.StringTable.GetString2(427746),
					0
				});
				// The 69938 field comes first and serialSuffix, read above with the 427746 name,
				// is appended after it. Both reads use mode 2.
				result = this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[]
				{
					cert,
					2,
					StringTable.StringTable.GetString2(69938),
					0
				}).ToString() + serialSuffix.ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(427776) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(427338) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetCertUnitName()
		{
			string result;
			try
			{
				this.EnsureLoggedIn(0);
				object cert = this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[]
				{
					StringTable.StringTable.GetString2(427672),
					7
				});
				// This read uses mode 1, not the mode 2 used in GetCertSN.
				result = this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[]
				{
					cert,
					1,
					StringTable.StringTable.GetString2(427808),
					0
				}).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(427828) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(427338) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetCertValidDate()
		{
			string result;
			try
			{
				this.EnsureLoggedIn(0);
				object encryptCert = this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[]
				{
					StringTable.StringTable.GetString2(427862),
					8
				});
				// Substring(14, 9) needs a string at least 23 characters long. A shorter string
				// throws ArgumentOutOfRangeException, which the catch turns into an empty string.
				string dateText = this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[]
				{
					encryptCert,
					6
				}).ToString().Substring(14, 9);
				// The separator string is placed twice, after dateText[0..5] and after dateText[5..7],
				// with dateText[7..9] last. All three pieces come from one nine-character window, so
				// changing either Substring offset shifts every part.
				result = dateText.Substring(0, 5) + StringTable.StringTable.GetString2(68788) + dateText.Substring(5, 2) + StringTable.StringTable.GetString2(68788) + dateText.Substring(7, 2);
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(427948) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(427338) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Neither the argument nor the engine is used. Every call returns the same string-table
		/// entry.
		/// </summary>
		public override string GetCertDN(string s)
		{
			string result;
			try
			{
				result = StringTable.StringTable.GetString2(427984);
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(428252) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(427338) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetCertConext()
		{
			string result;
			try
			{
				this.EnsureLoggedIn(0);
				// Returns the string form of the selected certificate object itself, not a field
				// read from it.
				result = this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[]
				{
					StringTable.StringTable.GetString2(427672),
					7
				}).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(428288) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(427338) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// The short argument is not read. The input string is converted by the 428326 member, the
		/// same one GetEncryptSK applies to b64cert, and then signed against the (427672, 7)
		/// certificate with mode 4.
		/// </summary>
		public override string SignData(string str, short i)
		{
			string result;
			try
			{
				this.EnsureLoggedIn(0);
				object cert = this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[]
				{
					StringTable.StringTable.GetString2(427672),
					7
				});
				object obj2 = this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[]
				{
					str
				});
				result = this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(428364), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[]
				{
					StringTable.StringTable.GetString2(427672),
					4,
					cert,
					obj2
				}).ToString();
			}
			catch (Exception ex)
			{
				// Unlike most catch blocks here, this log line also appends the input text after
				// the 94638 label.
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(428396) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(427338) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + str);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// The short arguments and signSnInput are not read. The 428418 member takes the
		/// certificate and signed message, and 428454 extracts text from its result. That text is
		/// compared with str by ordinal, case-sensitive Equals. A match returns entry 11324, a
		/// mismatch entry 69826, and an exception also returns 69826.
		/// </summary>
		public override string DataVerify(string str, string b64cert, string signMsg, short i, string signSnInput, short j, short k)
		{
			string result;
			try
			{
				this.EnsureLoggedIn(0);
				object obj = this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(428418), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[]
				{
					b64cert,
					signMsg
				});
				if (this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(428454), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[]
				{
					obj
				}).ToString().Equals(str))
				{
					result = StringTable.StringTable.GetString2(11324);
				}
				else
				{
					result = StringTable.StringTable.GetString2(69826);
				}
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(428492) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(427338) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + str + StringTable.StringTable.GetString2(94774) + b64cert + StringTable.StringTable.GetString2(94796) + signMsg);
				result = StringTable.StringTable.GetString2(69826);
			}
			return result;
		}

		/// <summary>
		/// Settings are read on every call, and a missing key yields null from AppSettings. A fresh
		/// service proxy is created for each request.
		/// </summary>
		public override string DataVerifyOnServer(string str, string b64cert, string signMsg)
		{
			string result;
			try
			{
				string serviceUrl = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)];
				string appId = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(428514)];
				string operId = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(428544)];
				AGWService agwservice = new AGWService();
				agwservice.Url = serviceUrl;
				P7VerifyReq p7VerifyReq = new P7VerifyReq();
				p7VerifyReq.appID = appId;
				p7VerifyReq.operID = operId;
				p7VerifyReq.sigCert = b64cert;
				p7VerifyReq.signedData = signMsg;
				P7VerifyResp p7VerifyResp = new P7VerifyResp();
				// A null response makes the check below throw NullReferenceException, which ends
				// in the catch and returns entry 11324.
				p7VerifyResp = agwservice.WS_P7Verify(p7VerifyReq);
				// Both conditions are required, a zero result code and orgData equal to str by
				// ordinal comparison. A match returns entry 69826, anything else 11324, which is
				// the reverse of the mapping in DataVerify.
				if (p7VerifyResp.result == 0 && p7VerifyResp.orgData == str)
				{
					result = StringTable.StringTable.GetString2(69826);
				}
				else
				{
					result = StringTable.StringTable.GetString2(11324);
				}
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(428576) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(427338) + ex.StackTrace);
				result = StringTable.StringTable.GetString2(11324);
			}
			return result;
		}

		/// <summary>
		/// Returns the string form of the (427862, 8) certificate object, the same one
		/// GetCertValidDate reads.
		/// </summary>
		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				this.EnsureLoggedIn(0);
				result = this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[]
				{
					StringTable.StringTable.GetString2(427862),
					8
				}).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(428604) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(427338) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// EnsureLoggedIn is not called here. When fileName names an existing file, the file's text
		/// replaces the engine's (427862, 8) certificate as the first argument to the 428670 call.
		/// Both paths convert b64cert with 428326 and pass mode 101.
		/// </summary>
		public override string GetEncryptSK(string b64cert, string fileName)
		{
			string result;
			// File.Exists returns false for null, empty or unreadable paths, so those inputs take
			// the engine path below.
			if (File.Exists(fileName))
			{
				base.ShowLog(StringTable.StringTable.GetString2(428642));
				// Four string-table fragments are stripped, two in this chain and two below. The
				// read sits outside the try, so a file that disappears or is locked after the
				// existence check throws to the caller.
				string certText = File.ReadAllText(fileName).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
				certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
				certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
				try
				{
					object obj = this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[]
					{
						b64cert
					});
					result = this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(428670), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[]
					{
						certText,
						101,
						obj
					}).ToString();
					return result;
				}
				catch (Exception ex)
				{
					base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(428718) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(427338) + ex.StackTrace);
					result = "";
					return result;
				}
			}
			// Reached only when no usable file exists. The message is shown before any engine call
			// is attempted.
			base.ShowLog(StringTable.StringTable.GetString2(428748));
			try
			{
				object encryptCert = this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[]
				{
					StringTable.StringTable.GetString2(427862),
					8
				});
				object obj3 = this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[]
				{
					b64cert
				});
				result = this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(428670), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[]
				{
					encryptCert,
					101,
					obj3
				}).ToString();
			}
			catch (Exception ex2)
			{
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(428776) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(427338) + ex2.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetDecryptSK(string str)
		{
			string result;
			try
			{
				// Uses the (427862, 5) pairing with the input string. EnsureLoggedIn is not called
				// first.
				result = this.certEngine.GetType().InvokeMember(StringTable.StringTable.GetString2(428806), System.Reflection.BindingFlags.InvokeMethod, null, this.certEngine, new object[]
				{
					StringTable.StringTable.GetString2(427862),
					5,
					str
				}).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(428854) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(427338) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// The two branches share their first three and last three lines, and also the 434806,
		/// 435580 and 436052 lines. UseCustomLayOut picks the remaining lines.
		/// </summary>
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			string scriptPath = "";
			// Without an HTTP context, scriptPath stays empty and is still inserted between the
			// two fragments.
			if (HttpContext.Current != null)
			{
				// Millisecond ranges from 0 to 999, so the generated path varies between requests.
				// For example, at 12:00:00.457 the value inserted is "457".
				scriptPath = string.Concat(new string[]
				{
					HttpContext.Current.Request.ApplicationPath,
					StringTable.StringTable.GetString2(143306),
					DateTime.Now.Millisecond.ToString(),
					StringTable.StringTable.GetString2(143346)
				});
			}
			if (base.UseCustomLayOut)
			{
				script.AppendLine(StringTable.StringTable.GetString2(143060));
				script.AppendLine(StringTable.StringTable.GetString2(428880) + scriptPath + StringTable.StringTable.GetString2(429702));
				script.AppendLine(StringTable.StringTable.GetString2(430218));
				script.AppendLine(StringTable.StringTable.GetString2(431482));
				script.AppendLine(StringTable.StringTable.GetString2(431926));
				script.AppendLine(StringTable.StringTable.GetString2(432380));
				script.AppendLine(StringTable.StringTable.GetString2(432720));
				script.AppendLine(StringTable.StringTable.GetString2(433058));
				script.AppendLine(StringTable.StringTable.GetString2(433690));
				script.AppendLine(StringTable.StringTable.GetString2(278156));
				script.AppendLine(StringTable.StringTable.GetString2(434138));
				script.AppendLine(StringTable.StringTable.GetString2(434806));
				script.AppendLine(StringTable.StringTable.GetString2(435040));
				script.AppendLine(StringTable.StringTable.GetString2(435580));
				script.AppendLine(StringTable.StringTable.GetString2(436052));
				script.AppendLine(StringTable.StringTable.GetString2(436544));
				script.AppendLine(StringTable.StringTable.GetString2(437040));
				script.AppendLine(StringTable.StringTable.GetString2(151326));
				script.AppendLine(StringTable.StringTable.GetString2(102530));
				script.AppendLine(StringTable.StringTable.GetString2(437538));
			}
			else
			{
				script.AppendLine(StringTable.StringTable.GetString2(143060));
				script.AppendLine(StringTable.StringTable.GetString2(428880) + scriptPath + StringTable.StringTable.GetString2(429702));
				script.AppendLine(StringTable.StringTable.GetString2(430218));
				script.AppendLine(StringTable.StringTable.GetString2(437838));
				script.AppendLine(StringTable.StringTable.GetString2(438358));
				script.AppendLine(StringTable.StringTable.GetString2(438892));
				script.AppendLine(StringTable.StringTable.GetString2(439326));
				script.AppendLine(StringTable.StringTable.GetString2(439760));
				script.AppendLine(StringTable.StringTable.GetString2(440490));
				script.AppendLine(StringTable.StringTable.GetString2(420868));
				script.AppendLine(StringTable.StringTable.GetString2(441018));
				script.AppendLine(StringTable.StringTable.GetString2(434806));
				script.AppendLine(StringTable.StringTable.GetString2(441768));
				script.AppendLine(StringTable.StringTable.GetString2(435580));
				script.AppendLine(StringTable.StringTable.GetString2(436052));
				script.AppendLine(StringTable.StringTable.GetString2(442456));
				script.AppendLine(StringTable.StringTable.GetString2(442924));
				script.AppendLine(StringTable.StringTable.GetString2(151326));
				script.AppendLine(StringTable.StringTable.GetString2(102530));
				script.AppendLine(StringTable.StringTable.GetString2(437538));
			}
			return script;
		}

		public override StringBuilder EpClientObj()
		{
			// Three fixed lines. A new builder is returned each call, so callers may append to it
			// freely.
			StringBuilder html = new StringBuilder();
			html.AppendLine(StringTable.StringTable.GetString2(152078));
			html.AppendLine(StringTable.StringTable.GetString2(104264));
			html.AppendLine(StringTable.StringTable.GetString2(104472));
			return html;
		}

		public override string EpClientAxdName()
		{
			// Always the empty string.
			return "";
		}

		public override string ZhengShuType()
		{
			return StringTable.StringTable.GetString2(69820);
		}

		public override StringBuilder EpClientJS4JS()
		{
			// An empty builder is created on each call.
			return new StringBuilder();
		}

		/// <summary>
		/// The pin argument is not read. Every call returns 2.
		/// </summary>
		public override int CheckUserPin(string pin)
		{
			return 2;
		}

		/// <summary>
		/// Fixed value returned on every call.
		/// </summary>
		public override int GetCerType()
		{
			return 1;
		}

		public override Dictionary<string, string> T_SignInfo()
		{
			// The collection initializer calls Add, so the three key entries must be distinct
			// strings or construction throws. A new dictionary is built on each call.
			return new Dictionary<string, string>
			{
				{
					StringTable.StringTable.GetString2(122908),
					StringTable.StringTable.GetString2(122920)
				},
				{
					StringTable.StringTable.GetString2(122932),
					StringTable.StringTable.GetString2(443412)
				},
				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(446080)
				}
			};
		}

		public override bool IsNeedCheckGetCertSN()
		{
			// Fixed false on every call.
			return false;
		}

		/// <summary>
		/// Typed as object and used only through reflection. No member of the engine is checked at
		/// compile time, so a misnamed member fails at run time inside the callers' try blocks.
		/// </summary>
		private object certEngine;

		/// <summary>
		/// Filled once in the constructor with two empty strings.
		/// </summary>
		private string[] progIds;
	}
}
