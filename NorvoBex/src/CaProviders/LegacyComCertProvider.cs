/*
 * Wraps a COM certificate component behind the CaProviderBase overrides: CAInit creates it from a
 * CLSID into certObject, and the other methods call its members by late binding through
 * InvokeMember. Member names, texts and the CLSID come from IyGF36rIPmCueAbT2LA.yLYBDxJR3d by
 * integer key. CAInit must run before the methods that read certificates, sign, verify or handle
 * keys, because they all call certObject, and CAClose drops that object. Most certificate readers
 * repeat the same sequence: SelectCert, a call with 0 or 1, a no-argument call, then a read by
 * item number. Most methods catch failures, log them through ShowLog and return "" or a fixed
 * keyed value.
 */
using I70cPtrbjCQQLjOu2nO;

using StartupHooks;

using CaProviderBase = NorvoBex.CommonCA;

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace CaProviders
{
	/// <summary>
	/// Holds one late-bound component in certObject, shared by the instance's methods. It keeps no
	/// other per-call state, so each reader re-runs the selection steps itself.
	/// </summary>
	[Obsolete("作废，具体咨询CA组")]
	internal class LegacyComCertProvider : CaProviderBase
	{
		/// <summary>
		/// Returns the fixed provider number 22 whatever the object's state.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 22;
		}

		/// <summary>
		/// Builds a Guid from a keyed string, resolves the COM type and creates one instance into
		/// certObject, returning 1. A malformed Guid string or a failed creation, such as an
		/// unregistered CLSID, is caught and logged with message and stack trace, and the method
		/// returns 0. certObject is assigned only after creation succeeds, so on failure it keeps
		/// its previous value. The type argument is not used.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int type)
		{
			int result;
			try
			{
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192366)));
				this.certObject = Activator.CreateInstance(typeFromCLSID);
				result = 1;
			}
			catch (Exception ex)
			{
				this.ShowLog(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192442) + ex.Message + Environment.NewLine + IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192470) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Returns the constructor's array itself, not a copy, so a caller that changes an element
		/// changes it for later calls too.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return this.progIds;
		}

		/// <summary>
		/// Drops the component reference. Later methods that use certObject then fail until CAInit
		/// runs again, and those with a try block catch the NullReferenceException and return their
		/// failure value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			this.certObject = null;
		}

		/// <summary>
		/// Returns 1 without using type, certInfo or password.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int type, string certInfo, string password)
		{
			int result;
			try
			{
				result = 1;
			}
			catch (Exception ex)
			{
				this.ShowLog(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192494) + ex.Message + Environment.NewLine + IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192470) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Applies a first filter, then calls a check member with a keyed argument. When the result
		/// text differs from the keyed string at 4504, it applies the second filter as well.
		/// Finally it calls a third member with 1. There is no try block, so an error here,
		/// including a null certObject, reaches the caller; every reader that uses this method
		/// wraps the call in its own try.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SelectCert()
		{
			string firstFilter = IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192522);
			string secondFilter = IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192540);
			this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192552), BindingFlags.InvokeMethod, null, this.certObject, new object[]
			{
				firstFilter
			});
			if (!this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192598), BindingFlags.InvokeMethod, null, this.certObject, new object[]
			{
				IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192628)
			}).ToString().Equals(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(4504)))
			{
				this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192552), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					secondFilter
				});
			}
			this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192636), BindingFlags.InvokeMethod, null, this.certObject, new object[]
			{
				1
			});
		}

		/// <summary>
		/// Runs SelectCert, a call with 0 and a no-argument call, then reads item 4 as text.
		/// GetCertUnitName, GetCertValidDate, GetCertConext and GetCertEncrypt follow the same
		/// steps and differ only in the first argument (0 or 1) and the item number. Any exception
		/// is logged and yields "".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			string result;
			try
			{
				this.SelectCert();
				this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192686), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					0
				});
				this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192724), BindingFlags.InvokeMethod, null, this.certObject, new object[0]);
				string certSn = this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192748), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					4
				}).ToString();
				return certSn;
			}
			catch (Exception ex)
			{
				this.ShowLog(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192796) + ex.Message + Environment.NewLine + IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192470) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Reads item 8 after the same selection steps as GetCertSN, then may trim a numeric tail.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			string result;
			try
			{
				this.SelectCert();
				this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192686), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					0
				});
				this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192724), BindingFlags.InvokeMethod, null, this.certObject, new object[0]);
				string unitName = this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192748), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					8
				}).ToString();
				// When the name is longer than 6 characters and its last 6 parse as an int, those
				// 6 are cut: "Unit Alpha123456" becomes "Unit Alpha", while a 6-character "123456"
				// is returned whole. int.TryParse also accepts a sign or surrounding whitespace,
				// so a tail such as "+12345" or " 1234 " is cut too.
				if (unitName.Length > 6)
				{
					string suffix = unitName.Substring(unitName.Length - 6, 6);
					int suffixValue = 0;
					if (int.TryParse(suffix, out suffixValue))
					{
						unitName = unitName.Substring(0, unitName.Length - 6);
					}
				}
				result = unitName;
			}
			catch (Exception ex)
			{
				this.ShowLog(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192828) + ex.Message + Environment.NewLine + IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192470) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Uses 1 instead of 0 for the first call and reads item 6, returning the text unformatted.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			string result;
			try
			{
				this.SelectCert();
				this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192686), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					1
				});
				this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192724), BindingFlags.InvokeMethod, null, this.certObject, new object[0]);
				string validDate = this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192748), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					6
				}).ToString();
				return validDate;
			}
			catch (Exception ex)
			{
				this.ShowLog(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192862) + ex.Message + Environment.NewLine + IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192470) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Ignores field and returns one keyed string, so every requested field gets the same
		/// value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string field)
		{
			string result;
			try
			{
				result = IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192898);
			}
			catch (Exception ex)
			{
				this.ShowLog(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192986) + ex.Message + Environment.NewLine + IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192470) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Reads item 9 with first argument 0. GetCertEncrypt reads the same item with 1, and that
		/// argument is the only difference between the two methods.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			string result;
			try
			{
				this.SelectCert();
				this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192686), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					0
				});
				this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192724), BindingFlags.InvokeMethod, null, this.certObject, new object[0]);
				string certContent = this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192748), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					9
				}).ToString();
				return certContent;
			}
			catch (Exception ex)
			{
				this.ShowLog(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1193022) + ex.Message + Environment.NewLine + IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192470) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Signs only when the no-argument call returns 0. The sign member gets data and the
		/// integer 1, and the signature member is read only when that call also returns 0. A
		/// non-zero result at either step returns "" without logging, so by its result alone that
		/// case looks the same as a caught exception. The type parameter is not passed on.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string data, short type)
		{
			string result;
			try
			{
				this.SelectCert();
				this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192686), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					0
				});
				object selectResult = this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192724), BindingFlags.InvokeMethod, null, this.certObject, new object[0]);
				string signature = "";
				// Convert.ToInt32 of a null result gives 0, so a component that returns nothing
				// here counts as success.
				if (Convert.ToInt32(selectResult) == 0)
				{
					object signResult = this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(748014), BindingFlags.InvokeMethod, null, this.certObject, new object[]
					{
						data,
						1
					});
					if (Convert.ToInt32(signResult) == 0)
					{
						signature = this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1193060), BindingFlags.InvokeMethod, null, this.certObject, new object[0]).ToString();
					}
				}
				result = signature;
			}
			catch (Exception ex)
			{
				this.ShowLog(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1193090) + ex.Message + Environment.NewLine + IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192470) + ex.StackTrace + IyGF36rIPmCueAbT2LA.yLYBDxJR3d(12208) + data);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Passes data, cert and signedData in that order, with cert ahead of signedData unlike the
		/// parameter list, followed by the constants 1 and 0. dataType, extra, signType and flag
		/// are not passed on, and SelectCert is not called. A result of 0 maps to the keyed string
		/// at 4400; any other result, or an exception, maps to the one at 4504.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string data, string signedData, string cert, short dataType, string extra, short signType, short flag)
		{
			string result;
			try
			{
				object verifyResult = this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(167018), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					data,
					cert,
					signedData,
					1,
					0
				});
				if (Convert.ToInt32(verifyResult) == 0)
				{
					result = IyGF36rIPmCueAbT2LA.yLYBDxJR3d(4400);
				}
				else
				{
					result = IyGF36rIPmCueAbT2LA.yLYBDxJR3d(4504);
				}
			}
			catch (Exception ex)
			{
				// The log appends data, signedData and cert, each after its own keyed label.
				this.ShowLog(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1193112) + ex.Message + Environment.NewLine + IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192470) + ex.StackTrace + IyGF36rIPmCueAbT2LA.yLYBDxJR3d(12208) + data + IyGF36rIPmCueAbT2LA.yLYBDxJR3d(27314) + signedData + IyGF36rIPmCueAbT2LA.yLYBDxJR3d(27336) + cert);
				result = IyGF36rIPmCueAbT2LA.yLYBDxJR3d(4504);
			}
			return result;
		}

		/// <summary>
		/// Ignores its arguments and returns the same keyed string that DataVerify returns for a
		/// non-zero or failed check.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string data, string signedData, string cert)
		{
			return IyGF36rIPmCueAbT2LA.yLYBDxJR3d(4504);
		}

		/// <summary>
		/// Uses the same sequence as GetCertConext but with 1 as the first argument; GetEncryptSK's
		/// fallback branch repeats these steps inline.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				this.SelectCert();
				this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192686), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					1
				});
				this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192724), BindingFlags.InvokeMethod, null, this.certObject, new object[0]);
				string encryptCert = this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192748), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					9
				}).ToString();
				return encryptCert;
			}
			catch (Exception ex)
			{
				this.ShowLog(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1193372) + ex.Message + Environment.NewLine + IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192470) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Wraps sessionKey with a certificate read from certFile when that file exists. Otherwise
		/// it uses item 9, read after SelectCert and a call with 1. In both branches the encrypt
		/// member gets the key, the certificate and the char '1', and the result member is read
		/// only when encryption returns 0; any other result leaves "". File.Exists is false for a
		/// null or empty path, so such input takes the second branch.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string sessionKey, string certFile)
		{
			string wrappedKey = "";
			if (File.Exists(certFile))
			{
				this.ShowLog(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1193410));
				// Two keyed substrings are removed from the file text before it is passed on.
				// File.ReadAllText sits outside the try block, so a read failure, such as a locked
				// file, reaches the caller instead of being logged.
				string certContent = File.ReadAllText(certFile).Replace(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(752), "").Replace(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(810), "");
				try
				{
					object encryptResult = this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(167142), BindingFlags.InvokeMethod, null, this.certObject, new object[]
					{
						sessionKey,
						certContent,
						'1'
					});
					if (Convert.ToInt32(encryptResult) == 0)
					{
						wrappedKey = this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1193438), BindingFlags.InvokeMethod, null, this.certObject, new object[0]).ToString();
					}
				}
				catch (Exception ex)
				{
					this.ShowLog(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1193480) + ex.Message + Environment.NewLine + IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192470) + ex.StackTrace);
					return "";
				}
			}
			else
			{
				this.ShowLog(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1193510));
				try
				{
					this.SelectCert();
					this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192686), BindingFlags.InvokeMethod, null, this.certObject, new object[]
					{
						1
					});
					this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192724), BindingFlags.InvokeMethod, null, this.certObject, new object[0]);
					object encryptCert = this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192748), BindingFlags.InvokeMethod, null, this.certObject, new object[]
					{
						9
					});
					// The key is wrapped only when the component returns a non-empty certificate.
					// Otherwise wrappedKey stays "" and the method returns "".
					if (encryptCert.ToString() != "")
					{
						object encryptResult = this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(167142), BindingFlags.InvokeMethod, null, this.certObject, new object[]
						{
							sessionKey,
							encryptCert,
							'1'
						});
						if (Convert.ToInt32(encryptResult) == 0)
						{
							wrappedKey = this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1193438), BindingFlags.InvokeMethod, null, this.certObject, new object[0]).ToString();
						}
					}
				}
				catch (Exception ex2)
				{
					this.ShowLog(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1193538) + ex2.Message + Environment.NewLine + IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192470) + ex2.StackTrace);
					return "";
				}
			}
			// Drops the last character of a non-empty result: "ABCDx" becomes "ABCD" and a
			// one-character result becomes "". An empty result stays "".
			string trimmedKey = wrappedKey.ToString();
			if (trimmedKey.Length > 0)
			{
				trimmedKey = trimmedKey.Substring(0, trimmedKey.Length - 1);
			}
			return trimmedKey;
		}

		/// <summary>
		/// Passes encryptedKey to the decrypt member and reads the result member with 0 only when
		/// decryption returns 0; otherwise it returns "" without logging. SelectCert is not called
		/// first.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string encryptedKey)
		{
			string decryptedKey = "";
			string result;
			try
			{
				object decryptResult = this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(167296), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					encryptedKey
				});
				if (Convert.ToInt32(decryptResult) == 0)
				{
					decryptedKey = this.certObject.GetType().InvokeMember(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1193568), BindingFlags.InvokeMethod, null, this.certObject, new object[]
					{
						0
					}).ToString();
				}
				result = decryptedKey.ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1193602) + ex.Message + Environment.NewLine + IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1192470) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Builds a script of 16 keyed lines in fixed order, each ended by AppendLine's newline. A
		/// new builder is returned on each call, so callers can append without affecting later
		/// calls.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			script.AppendLine(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(59024));
			script.AppendLine(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1193628));
			script.AppendLine(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1194224));
			script.AppendLine(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1194758));
			script.AppendLine(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1195532));
			script.AppendLine(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1196054));
			script.AppendLine(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1196572));
			script.AppendLine(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1196924));
			script.AppendLine(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(708192));
			script.AppendLine(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1197196));
			script.AppendLine(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1197716));
			script.AppendLine(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1198532));
			script.AppendLine(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1198898));
			script.AppendLine(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1199672));
			script.AppendLine(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(85904));
			script.AppendLine(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1200128));
			return script;
		}

		/// <summary>
		/// Returns a new builder holding two keyed lines.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder script = new StringBuilder();
			script.AppendLine(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1200420));
			script.AppendLine(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(577284));
			return script;
		}

		/// <summary>
		/// Returns a new, empty builder on each call.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			StringBuilder script = new StringBuilder();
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
			return IyGF36rIPmCueAbT2LA.yLYBDxJR3d(24144);
		}

		/// <summary>
		/// Returns 2 for any pin without calling the component.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string pin)
		{
			return 2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}

		/// <summary>
		/// Builds a new three-entry map of keyed names and values. Dictionary.Add throws
		/// ArgumentException if two keys resolve to the same string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			Dictionary<string, string> signInfo = new Dictionary<string, string>();
			signInfo.Add(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(24150), IyGF36rIPmCueAbT2LA.yLYBDxJR3d(24162));
			signInfo.Add(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(24174), IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1200630));
			signInfo.Add(IyGF36rIPmCueAbT2LA.yLYBDxJR3d(26166), IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1204042));
			return signInfo;
		}

		/// <summary>
		/// Calls DriverStartupHook.Initialize before anything else, then fills progIds with two
		/// keyed identifiers. certObject stays null until CAInit runs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public LegacyComCertProvider()
		{
			DriverStartupHook.Initialize();
			this.progIds = new string[]
			{
				IyGF36rIPmCueAbT2LA.yLYBDxJR3d(165162),
				IyGF36rIPmCueAbT2LA.yLYBDxJR3d(1204390)
			};
		}

		/// <summary>
		/// The late-bound component behind every certificate call. It is null after construction
		/// and after CAClose, and only CAInit sets it.
		/// </summary>
		private object certObject;

		/// <summary>
		/// Identifiers returned by GetProgID, set once in the constructor.
		/// </summary>
		private string[] progIds;
	}
}
