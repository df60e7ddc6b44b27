/*
 * Wraps a COM control, created from a class ID held in the string table, and drives it through
 * late-bound reflection calls to select a certificate, read its fields, sign, verify, and encrypt
 * or decrypt a key. CAInit creates the control and must run before the instance methods, except
 * DataVerifyOnServer, which creates one itself when none exists; CAClose drops the reference.
 * CertInit initialises the control with initArgument, hands it a Base64 XML filter list, and
 * reports success when a further call returns a non-empty string. Each control call sits in a
 * try/catch that logs at Debug level and returns 0, an empty string or a fixed string-table value
 * instead of throwing. EpClientJS and EpClientObj build page script and markup from string-table
 * lines, with the script carrying configured values.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

namespace BeijingCa
{
	/// <summary>
	/// All methods share the one control held in certControl, so their results depend on CAInit and
	/// CertInit having run first on the same instance.
	/// </summary>
	internal class BeijingCaNewProvider : NorvoBex.CommonCA
	{
		public override int CAType()
		{
			return 125;
		}

		/// <summary>
		/// The mode argument is not used. Returns 1 once the control exists, and 0 after logging
		/// when the Guid text cannot be parsed or the instance cannot be created.
		/// </summary>
		public override int CAInit(int mode)
		{
			int result;
			try
			{
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.uxNGTSVKIAB(10946)));
				// Every other method calls members on this object. If this step failed, or CAClose
				// ran since, certControl is null and those calls throw NullReferenceException,
				// which each method catches and turns into its failure value.
				this.certControl = Activator.CreateInstance(typeFromCLSID);
				result = 1;
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Debug, ResourceStrings.StringTable.uxNGTSVKIAB(1945118) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1945150) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		public override string[] GetProgID()
		{
			// Returns the array built in the constructor, which holds two empty strings. The same
			// array instance is returned on every call, so a caller that changes its elements
			// changes what later callers see.
			return this.progIds;
		}

		public override void CAClose()
		{
			// Only the reference is dropped; no member is called on the control. Every later
			// method except DataVerifyOnServer fails until CAInit runs again.
			this.certControl = null;
		}

		/// <summary>
		/// certType, filter and issuer are ignored. The filter list comes from a fixed string-table
		/// entry, not from the filter parameter.
		/// </summary>
		public override int CertInit(int certType, string filter, string issuer)
		{
			int result;
			try
			{
				// The first call passes initArgument. DataVerifyOnServer opens with the same call.
				this.certControl.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(12564), BindingFlags.InvokeMethod, null, this.certControl, new object[]
				{
					this.initArgument
				});
				// Splitting on '&' gives one XML item per part. Text with no '&' gives one item,
				// and two '&' in a row give an item with empty filter text.
				string[] filters = ResourceStrings.StringTable.uxNGTSVKIAB(1945178).Split(new char[]
				{
					'&'
				});
				XmlDocument xmlDocument = new XmlDocument();
				XmlElement rootElement = xmlDocument.CreateElement(ResourceStrings.StringTable.uxNGTSVKIAB(13152));
				xmlDocument.AppendChild(rootElement);
				// Each item holds the filter text and a fixed value from the string table. For
				// example, "A&B" gives a root with two items, one filtering on "A" and one on "B".
				for (int j = 0; j < filters.Length; j++)
				{
					XmlElement itemElement = xmlDocument.CreateElement(ResourceStrings.StringTable.uxNGTSVKIAB(13180));
					rootElement.AppendChild(itemElement);
					XmlElement filterElement = xmlDocument.CreateElement(ResourceStrings.StringTable.uxNGTSVKIAB(13206));
					filterElement.InnerText = filters[j];
					itemElement.AppendChild(filterElement);
					XmlElement valueElement = xmlDocument.CreateElement(ResourceStrings.StringTable.uxNGTSVKIAB(13222));
					valueElement.InnerText = ResourceStrings.StringTable.uxNGTSVKIAB(13234);
					itemElement.AppendChild(valueElement);
				}
				// The encoding is looked up by name. An unknown name makes GetEncoding throw, and
				// CertInit then returns 0.
				Encoding encoding = Encoding.GetEncoding(ResourceStrings.StringTable.uxNGTSVKIAB(13240));
				// No XML declaration is added, so InnerXml is just the root element and its
				// children.
				byte[] xmlBytes = encoding.GetBytes(xmlDocument.InnerXml.ToString());
				string encodedFilters = Convert.ToBase64String(xmlBytes, 0, xmlBytes.Length);
				// The Base64 filter text and 0 go to the control. The returned value is converted
				// and discarded, so only an exception stops the method here, and a null return
				// also throws when converted.
				this.certControl.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(13256), BindingFlags.InvokeMethod, null, this.certControl, new object[]
				{
					encodedFilters,
					0
				}).ToString();
				// Success depends only on this third call, made with a fixed string-table
				// argument, returning a non-empty string. A null return throws during conversion
				// and also ends in 0.
				if (!string.IsNullOrEmpty(this.certControl.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(13296), BindingFlags.InvokeMethod, null, this.certControl, new object[]
				{
					ResourceStrings.StringTable.uxNGTSVKIAB(1882608)
				}).ToString()))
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
				base.WriteLog(NorvoBex.CABase.LogLevel.Debug, ResourceStrings.StringTable.uxNGTSVKIAB(1946426) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1945150) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		public override string GetCertSN()
		{
			string result;
			try
			{
				// A failed call returns "", so callers cannot tell a failure from a control that
				// returns an empty serial number.
				result = this.certControl.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(1946458), BindingFlags.InvokeMethod, null, this.certControl, null).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Debug, ResourceStrings.StringTable.uxNGTSVKIAB(1946500) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1945150) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetCertUnitName()
		{
			string result;
			try
			{
				string unitText = "";
				// Reads the same member that GetCertDN returns in full, then a second string that
				// holds '@'-separated fields.
				string nameText = this.certControl.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(926370), BindingFlags.InvokeMethod, null, this.certControl, null).ToString();
				unitText = this.certControl.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(1407338), BindingFlags.InvokeMethod, null, this.certControl, null).ToString();
				// When the first string contains the marker text, the third '@' field is returned.
				// For example, "a@b@c@d" gives "c". With fewer than three fields, indexing throws
				// and the method returns "".
				if (nameText.Contains(ResourceStrings.StringTable.uxNGTSVKIAB(208088)))
				{
					result = unitText.Split(new char[]
					{
						'@'
					})[2].ToString();
				}
				else
				{
					result = unitText;
				}
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Debug, ResourceStrings.StringTable.uxNGTSVKIAB(1946536) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1945150) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetCertValidDate()
		{
			string result;
			try
			{
				// The control's string is passed through unchanged, with no date parsing here.
				result = this.certControl.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(1946574), BindingFlags.InvokeMethod, null, this.certControl, null).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Debug, ResourceStrings.StringTable.uxNGTSVKIAB(1946614) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1945150) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// field is ignored. The whole string from the control is returned, and it is the same one
		/// GetCertUnitName inspects.
		/// </summary>
		public override string GetCertDN(string field)
		{
			string result;
			try
			{
				result = this.certControl.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(926370), BindingFlags.InvokeMethod, null, this.certControl, null).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Debug, ResourceStrings.StringTable.uxNGTSVKIAB(1946654) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1945150) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetCertConext()
		{
			string result;
			try
			{
				// This member is read again by SignData, which passes its result to the signing
				// call.
				result = this.certControl.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(926232), BindingFlags.InvokeMethod, null, this.certControl, null).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Debug, ResourceStrings.StringTable.uxNGTSVKIAB(1946694) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1945150) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string SignData(string data, short mode)
		{
			string result;
			try
			{
				// The mode argument is not used. The value fetched here goes to the signing call
				// with the data and the fixed values 0 and 1.
				string value = this.certControl.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(926232), BindingFlags.InvokeMethod, null, this.certControl, null).ToString();
				result = this.certControl.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(1484854), BindingFlags.InvokeMethod, null, this.certControl, new object[]
				{
					data,
					value,
					0,
					1
				}).ToString();
			}
			catch (Exception ex)
			{
				// The failure log includes the data that was being signed.
				base.WriteLog(NorvoBex.CABase.LogLevel.Debug, ResourceStrings.StringTable.uxNGTSVKIAB(1946736) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1945150) + ex.StackTrace + ResourceStrings.StringTable.uxNGTSVKIAB(32656) + data);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Only data, signedValue and certContent are used; the four option parameters are ignored.
		/// The control receives certContent before signedValue.
		/// </summary>
		public override string DataVerify(string data, string signedValue, string certContent, short option1, string option2, short option3, short option4)
		{
			string result;
			try
			{
				// Convert.ToString turns a null result into "", so a null return from the control
				// takes the else branch instead of throwing. A result equal to entry 4504 makes
				// the method return entry 4400, and any other result returns 4504.
				if (Convert.ToString(this.certControl.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(1484912), BindingFlags.InvokeMethod, null, this.certControl, new object[]
				{
					data,
					certContent,
					signedValue,
					0
				})) == ResourceStrings.StringTable.uxNGTSVKIAB(4504))
				{
					result = ResourceStrings.StringTable.uxNGTSVKIAB(4400);
				}
				else
				{
					result = ResourceStrings.StringTable.uxNGTSVKIAB(4504);
				}
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Debug, ResourceStrings.StringTable.uxNGTSVKIAB(1946762) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1945150) + ex.StackTrace + ResourceStrings.StringTable.uxNGTSVKIAB(32818) + data + ResourceStrings.StringTable.uxNGTSVKIAB(32832) + signedValue + ResourceStrings.StringTable.uxNGTSVKIAB(32854) + certContent);
				// An exception gives the same value as a non-matching result. The log records the
				// data, signature and certificate text.
				result = ResourceStrings.StringTable.uxNGTSVKIAB(4504);
			}
			return result;
		}

		/// <summary>
		/// Works without CAInit: creates the control when none exists, then repeats CertInit's
		/// first and third calls without the filter call. The control it creates stays in
		/// certControl for later methods.
		/// </summary>
		public override string DataVerifyOnServer(string data, string signedValue, string certContent)
		{
			string result;
			try
			{
				if (this.certControl == null)
				{
					Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.uxNGTSVKIAB(10946)));
					this.certControl = Activator.CreateInstance(typeFromCLSID);
				}
				this.certControl.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(12564), BindingFlags.InvokeMethod, null, this.certControl, new object[]
				{
					this.initArgument
				});
				// The return value is ignored here, while CertInit treats an empty result as
				// failure.
				this.certControl.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(13296), BindingFlags.InvokeMethod, null, this.certControl, new object[]
				{
					ResourceStrings.StringTable.uxNGTSVKIAB(1882608)
				});
				object verifyResult = this.certControl.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(1484912), BindingFlags.InvokeMethod, null, this.certControl, new object[]
				{
					data,
					certContent,
					signedValue,
					0
				});
				// Here a result equal to entry 4504 is returned as 4504. Any other non-empty
				// result, an empty result, a null result (whose conversion throws) or any
				// exception gives entry 4400.
				if (!string.IsNullOrEmpty(verifyResult.ToString()))
				{
					if (verifyResult.ToString() == ResourceStrings.StringTable.uxNGTSVKIAB(4504))
					{
						result = ResourceStrings.StringTable.uxNGTSVKIAB(4504);
					}
					else
					{
						result = ResourceStrings.StringTable.uxNGTSVKIAB(4400);
					}
				}
				else
				{
					result = ResourceStrings.StringTable.uxNGTSVKIAB(4400);
				}
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Debug, ResourceStrings.StringTable.uxNGTSVKIAB(1946788) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1945150) + ex.StackTrace);
				result = ResourceStrings.StringTable.uxNGTSVKIAB(4400);
			}
			return result;
		}

		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				// This member also supplies the certificate for GetEncryptSK when no file is
				// found.
				result = this.certControl.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(926750), BindingFlags.InvokeMethod, null, this.certControl, null).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Debug, ResourceStrings.StringTable.uxNGTSVKIAB(1946820) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1945150) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetEncryptSK(string data, string certFilePath)
		{
			string result;
			// File.Exists returns false for a null, empty or invalid path, so those cases use the
			// control's own encryption certificate. File.ReadAllText runs outside any try block,
			// so read errors reach the caller instead of being logged.
			if (File.Exists(certFilePath))
			{
				base.ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(1946862));
				// Five string-table substrings are removed from the file text, in this order,
				// before it is passed to the control as the certificate.
				string certText = File.ReadAllText(certFilePath).Replace(ResourceStrings.StringTable.uxNGTSVKIAB(752), "").Replace(ResourceStrings.StringTable.uxNGTSVKIAB(810), "").Replace(ResourceStrings.StringTable.uxNGTSVKIAB(2252), "");
				certText = certText.Replace(ResourceStrings.StringTable.uxNGTSVKIAB(864), "");
				certText = certText.Replace(ResourceStrings.StringTable.uxNGTSVKIAB(870), "");
				try
				{
					// Passes the data, the stripped certificate text and 0, returning the
					// control's string or "" after logging a failure.
					result = this.certControl.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(926838), BindingFlags.InvokeMethod, null, this.certControl, new object[]
					{
						data,
						certText,
						0
					}).ToString();
				}
				catch (Exception ex)
				{
					base.WriteLog(NorvoBex.CABase.LogLevel.Debug, ResourceStrings.StringTable.uxNGTSVKIAB(1946894) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1945150) + ex.StackTrace);
					result = "";
				}
			}
			else
			{
				base.ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(1946928));
				try
				{
					// Fetches the certificate from the same member GetCertEncrypt reads, then
					// makes the same encryption call as the file branch.
					string encryptCertContent = this.certControl.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(926750), BindingFlags.InvokeMethod, null, this.certControl, null).ToString();
					result = this.certControl.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(926838), BindingFlags.InvokeMethod, null, this.certControl, new object[]
					{
						data,
						encryptCertContent,
						0
					}).ToString();
				}
				catch (Exception ex2)
				{
					base.WriteLog(NorvoBex.CABase.LogLevel.Debug, ResourceStrings.StringTable.uxNGTSVKIAB(1946960) + ex2.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1945150) + ex2.StackTrace);
					result = "";
				}
			}
			return result;
		}

		public override string GetDecryptSK(string encryptedData)
		{
			string result;
			try
			{
				// The encrypted data goes in with a fixed 0, and "" is returned on failure.
				result = this.certControl.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(926968), BindingFlags.InvokeMethod, null, this.certControl, new object[]
				{
					encryptedData,
					0
				}).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Debug, ResourceStrings.StringTable.uxNGTSVKIAB(1946994) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(1945150) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override StringBuilder EpClientJS()
		{
			// Both settings may be absent. A missing filter setting leaves encodedFilters empty, and the
			// script is still emitted with an empty value in its place.
			string configValue = ConfigurationManager.AppSettings[ResourceStrings.StringTable.uxNGTSVKIAB(1512934)];
			// This setting is split on '@', not on '&' as in CertInit. The XML shape and encoding
			// are the same. For example, "X@Y" gives two items.
			string filterSetting = ConfigurationManager.AppSettings[ResourceStrings.StringTable.uxNGTSVKIAB(1512966)];
			string encodedFilters = "";
			if (!string.IsNullOrEmpty(filterSetting))
			{
				string[] filters = filterSetting.Split(new char[]
				{
					'@'
				});
				XmlDocument xmlDocument = new XmlDocument();
				XmlElement rootElement = xmlDocument.CreateElement(ResourceStrings.StringTable.uxNGTSVKIAB(13152));
				xmlDocument.AppendChild(rootElement);
				for (int i = 0; i < filters.Length; i++)
				{
					XmlElement itemElement = xmlDocument.CreateElement(ResourceStrings.StringTable.uxNGTSVKIAB(13180));
					rootElement.AppendChild(itemElement);
					XmlElement filterElement = xmlDocument.CreateElement(ResourceStrings.StringTable.uxNGTSVKIAB(13206));
					filterElement.InnerText = filters[i];
					itemElement.AppendChild(filterElement);
					XmlElement xmlElement4 = xmlDocument.CreateElement(ResourceStrings.StringTable.uxNGTSVKIAB(13222));
					xmlElement4.InnerText = ResourceStrings.StringTable.uxNGTSVKIAB(13234);
					itemElement.AppendChild(xmlElement4);
				}
				Encoding encoding = Encoding.GetEncoding(ResourceStrings.StringTable.uxNGTSVKIAB(13240));
				byte[] xmlBytes = encoding.GetBytes(xmlDocument.InnerXml.ToString());
				encodedFilters = Convert.ToBase64String(xmlBytes, 0, xmlBytes.Length);
			}
			StringBuilder js = new StringBuilder();
			// Both branches emit the same first six lines, the configured line, and the same last
			// five lines. They differ only in the nine lines between these.
			if (base.UseCustomLayOut)
			{
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1947024));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1948738));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1951138));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1951652));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1952268));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1952340));
				// configValue and encodedFilters are put into the line by plain concatenation with
				// no escaping, and a null configValue adds nothing.
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(927038) + configValue + ResourceStrings.StringTable.uxNGTSVKIAB(1516360) + encodedFilters + ResourceStrings.StringTable.uxNGTSVKIAB(1952862));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1952992));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1953282));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1953980));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1954232));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1954484));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1954746));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1955088));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1955364));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1955628));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1955968));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1956338));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1956680));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1957086));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1957622));
			}
			else
			{
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1947024));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1948738));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1951138));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1951652));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1952268));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1952340));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(927038) + configValue + ResourceStrings.StringTable.uxNGTSVKIAB(1516360) + encodedFilters + ResourceStrings.StringTable.uxNGTSVKIAB(1952862));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1957882));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1958250));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1959002));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1959344));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1959690));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1960046));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1960466));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(567044));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1960822));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1955968));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1956338));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1956680));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1957086));
				js.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1957622));
			}
			return js;
		}

		public override StringBuilder EpClientObj()
		{
			// Three fixed string-table lines, independent of configuration and of the control.
			StringBuilder html = new StringBuilder();
			html.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(27838));
			html.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(28042));
			html.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(1961310));
			return html;
		}

		public override StringBuilder EpClientJS4JS()
		{
			// A new empty builder on each call, so this provider adds no script here.
			return new StringBuilder();
		}

		public override string EpClientAxdName()
		{
			return "";
		}

		public override string ZhengShuType()
		{
			// Returns the same string-table entry that the verify methods use as one of their
			// results.
			return ResourceStrings.StringTable.uxNGTSVKIAB(4400);
		}

		public override int CheckUserPin(string pin)
		{
			// Returns 2 for every input; the pin is never passed to the control.
			return 2;
		}

		public override int GetCerType()
		{
			return 1;
		}

		public override Dictionary<string, string> T_SignInfo()
		{
			// A new dictionary with three fixed string-table pairs on each call.
			return new Dictionary<string, string>
			{
				{
					ResourceStrings.StringTable.uxNGTSVKIAB(29190),
					ResourceStrings.StringTable.uxNGTSVKIAB(29202)
				},
				{
					ResourceStrings.StringTable.uxNGTSVKIAB(29214),
					ResourceStrings.StringTable.uxNGTSVKIAB(1961524)
				},
				{
					ResourceStrings.StringTable.uxNGTSVKIAB(31974),
					ResourceStrings.StringTable.uxNGTSVKIAB(1964728)
				}
			};
		}

		/// <summary>
		/// Sets the argument used for the control's first call and the two-element ProgID array;
		/// the control is not created here.
		/// </summary>
		public BeijingCaNewProvider()
		{
			this.initArgument = ResourceStrings.StringTable.uxNGTSVKIAB(12588);
			this.progIds = new string[]
			{
				"",
				""
			};
		}

		/// <summary>
		/// Null until CAInit or DataVerifyOnServer creates the control, and null again after
		/// CAClose.
		/// </summary>
		private object certControl;

		/// <summary>
		/// Passed as the only argument of the first control call in CertInit and
		/// DataVerifyOnServer.
		/// </summary>
		private string initArgument;

		/// <summary>
		/// Returned as-is by GetProgID.
		/// </summary>
		private string[] progIds;
	}
}
