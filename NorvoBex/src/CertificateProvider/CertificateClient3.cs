/*
 * Wraps a COM certificate client behind the NorvoBex.CommonCA overrides. CAInit creates the COM
 * object from a CLSID and stores it in caClient, and the certificate, signing, verification and
 * encryption methods then drive it through late-bound InvokeMember calls whose member names come
 * from the string table. CertInit hands the client a Base64 XML list of issuers before a readiness
 * call decides success. Most failures are caught, reported through ShowLog and turned into "" or
 * 0. EpClientJS and EpClientObj return page text built from config and table strings, while
 * GetDeviceNum and CheckUserPin use their own objects instead of caClient.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using HSICCERTXLib;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using AxIWEBOALib;

namespace CertificateProvider
{
	#pragma warning disable
    /// <summary>
    /// Integer results here follow one pattern: CAInit and CertInit give 1 for success and 0 for
    /// failure, and CheckUserPin adds 2 for the case where the control throws.
    /// </summary>
    class CertificateClient3 : NorvoBex.CommonCA
    {
		#region private members
		/// <summary>
		/// Late-bound COM instance, null until CAInit or DataVerifyOnServer sets it and again after
		/// CAClose; a method that calls GetType on it while it is null throws
		/// NullReferenceException and lands in its catch block.
		/// </summary>
		private object caClient;
		/// <summary>
		/// Filled with two empty strings by the constructor and returned by GetProgID as the same
		/// array instance, so any change a caller makes to it is seen by every later call.
		/// </summary>
		private string[] progIds;



		#endregion

		#region public functions
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
        {
            // Constant type code for this provider; nothing else in the class reads it.
            return 114;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int mode)
        {
			try
			{
				// The CLSID text comes from the string table; GetTypeFromCLSID plus CreateInstance
				// yields an object reached only by reflection, so no interop type is needed for
				// it. The mode argument is not used.
				Type caClientType = System.Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(106384)));
				caClient = System.Activator.CreateInstance(caClientType);
				return 1;
			}
			catch (System.Exception ex)
			{
				// Any failure, for example an unregistered class, is reported through ShowLog and
				// returned as 0, and caClient keeps whatever value it had before.
				ShowLog(ResourceStrings.StringTable.GetString(993444) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(993480) + ex.StackTrace);
				return 0;
			}
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
        {
            return progIds;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
        {
            // Only the reference is cleared; no release call is made, and afterwards every method
            // that uses caClient falls into its catch block until CAInit runs again.
            caClient = null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int mode, string value1, string value2)
        {
			try
			{
				// The issuer list is a semicolon-separated table string; each entry becomes one
				// item element under the root, holding a name node with the issuer and a value
				// node with a fixed table string. For "A;B" two items are built; an empty segment,
				// such as one after a trailing ';', still yields an item with an empty name.
				string issuerList = ResourceStrings.StringTable.GetString(993512);
				string[] issuers = issuerList.Split(';');
				XmlDocument doc = new XmlDocument();
				XmlElement root = doc.CreateElement(ResourceStrings.StringTable.GetString(722594));
				doc.AppendChild(root);
				for (int index = 0; index < issuers.Length; index++)
				{
					XmlElement item = doc.CreateElement(ResourceStrings.StringTable.GetString(722622));
					root.AppendChild(item);
					XmlElement nameNode = doc.CreateElement(ResourceStrings.StringTable.GetString(722648));
					nameNode.InnerText = issuers[index];
					item.AppendChild(nameNode);
					XmlElement valueNode = doc.CreateElement(ResourceStrings.StringTable.GetString(722664));
					valueNode.InnerText = ResourceStrings.StringTable.GetString(20854);
					item.AppendChild(valueNode);
				}
				// The encoding name comes from the table; the XML text is turned into bytes in
				// that encoding and then into Base64, so the client receives it as plain ASCII
				// text.
				Encoding encoding = System.Text.Encoding.GetEncoding(ResourceStrings.StringTable.GetString(722676));
				byte[] docBytes = encoding.GetBytes(doc.InnerXml.ToString());
				string base64 = System.Convert.ToBase64String(docBytes, 0, docBytes.Length);
				// Order matters: the Base64 issuer filter goes first together with 0, then a
				// second member gets a fixed table string, and only the third call's result
				// decides success. ToString on a null return from the first two calls also throws
				// and ends in the catch.
				caClient.GetType().InvokeMember(ResourceStrings.StringTable.GetString(994472), System.Reflection.BindingFlags.InvokeMethod, null, caClient, new object[]{base64,0}).ToString();
				caClient.GetType().InvokeMember(ResourceStrings.StringTable.GetString(106524), System.Reflection.BindingFlags.InvokeMethod, null, caClient, new object[]{ResourceStrings.StringTable.GetString(994512)}).ToString();
				// Non-empty text from the third call counts as ready and returns 1; an empty
				// string returns 0 without any log entry. The mode, value1 and value2 arguments
				// are not used.
				string result = caClient.GetType().InvokeMember(ResourceStrings.StringTable.GetString(237186), System.Reflection.BindingFlags.InvokeMethod, null, caClient, new object[]{ResourceStrings.StringTable.GetString(995076)}).ToString();
				if (!System.String.IsNullOrEmpty(result))
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
			catch (System.Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.GetString(995158) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(993480) + ex.StackTrace);
				return 0;
			}
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
        {
			try
			{
                // The serial number is whatever the COM member returns, converted with ToString;
                // any error, a null caClient included, is logged and turned into "".
                return caClient.GetType().InvokeMember(ResourceStrings.StringTable.GetString(995194), System.Reflection.BindingFlags.InvokeMethod, null, caClient, null).ToString();
			}
			catch (System.Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.GetString(995236) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(993480) + ex.StackTrace);
				return "";
			}
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
        {
			try
			{
				// owner is an '@'-separated string; when it is empty the method returns "" without
				// asking for the subject DN.
				string owner = caClient.GetType().InvokeMember(ResourceStrings.StringTable.GetString(612288), System.Reflection.BindingFlags.InvokeMethod, null, caClient, null).ToString();
				if (System.String.IsNullOrEmpty(owner))
				{
					return "";
				}
				string subjectDn = caClient.GetType().InvokeMember(ResourceStrings.StringTable.GetString(107250), System.Reflection.BindingFlags.InvokeMethod, null, caClient, null).ToString();
				string unitName = owner;
				// When the upper-cased subject DN contains the table marker, the third '@' field
				// is returned, otherwise the second. With owner "x@y@z" the marker gives "z" and
				// its absence gives "y"; too few fields throw IndexOutOfRangeException, which is
				// logged and turned into "".
				if ((subjectDn.ToUpper().Contains(ResourceStrings.StringTable.GetString(107286)) == true))
				{
					unitName = owner.Split('@')[2];
					return unitName;
				}
				else
				{
					unitName = owner.Split('@')[1];
					return unitName;
				}
			}
			catch (System.Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.GetString(995276) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(993480) + ex.StackTrace);
				return "";
			}
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSubject()
        {
			try
			{
				// Reads the same owner string and DN marker as GetCertUnitName, but the field
				// choice is the other way round: with the marker present it takes field 1,
				// otherwise field 2. There is no empty check before Split here, and any error
				// returns "" without logging.
				string owner = caClient.GetType().InvokeMember(ResourceStrings.StringTable.GetString(612288), System.Reflection.BindingFlags.InvokeMethod, null, caClient, null).ToString();
				string subjectDn = caClient.GetType().InvokeMember(ResourceStrings.StringTable.GetString(107250), System.Reflection.BindingFlags.InvokeMethod, null, caClient, null).ToString();
                if ((subjectDn.ToUpper().Contains(ResourceStrings.StringTable.GetString(107286)) == true))
				{
					owner = owner.Split('@')[1];
				}
				else
				{
					owner = owner.Split('@')[2];
				}
				if (!System.String.IsNullOrEmpty(owner))
				{
					// Drops the first character of the chosen field: "x@-y@z" with the marker
					// present yields "-y" and then "y", while a one-character field becomes "".
					owner = owner.Substring(1, owner.Length - 1);
				}
				return owner;
			}
			catch (System.Exception)
			{
				return "";
			}
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
        {
			try
			{
				// Returns the validity text exactly as the client formats it; nothing is parsed.
				return caClient.GetType().InvokeMember(ResourceStrings.StringTable.GetString(995318), System.Reflection.BindingFlags.InvokeMethod, null, caClient, null).ToString();
			}
			catch (System.Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.GetString(995358) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(993480) + ex.StackTrace);
				return "";
			}
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string field)
        {
			try
			{
				// The field argument is ignored; the full subject DN is always returned, from the
				// same member that GetCertUnitName and GetCertSubject test for the marker.
				return caClient.GetType().InvokeMember(ResourceStrings.StringTable.GetString(107250), System.Reflection.BindingFlags.InvokeMethod, null, caClient, null).ToString();
			}
			catch (System.Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.GetString(995402) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(993480) + ex.StackTrace);
				return "";
			}
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
        {
			try
			{
				// SignData reads this same member to get the certificate it signs with.
				return caClient.GetType().InvokeMember(ResourceStrings.StringTable.GetString(107112), System.Reflection.BindingFlags.InvokeMethod, null, caClient, null).ToString();
			}
			catch (System.Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.GetString(995446) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(993480) + ex.StackTrace);
				return "";
			}
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string data, short flag)
        {
			try
			{
				// The certificate content is fetched again on every call and passed with the data
				// and the fixed values 0 and 1 to the signing member; the flag argument is not
				// used.
				string certContent = caClient.GetType().InvokeMember(ResourceStrings.StringTable.GetString(107112), System.Reflection.BindingFlags.InvokeMethod, null, caClient, null).ToString();
				string signature = caClient.GetType().InvokeMember(ResourceStrings.StringTable.GetString(694750), System.Reflection.BindingFlags.InvokeMethod, null, caClient, new object[]{data,certContent,0,1}).ToString();
				return signature;
			}
			catch (System.Exception ex)
			{
				// On failure the log text also contains the input data, after a table-string
				// label.
				ShowLog(ResourceStrings.StringTable.GetString(995492) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(993480) + ex.StackTrace + ResourceStrings.StringTable.GetString(11418) + data);
				return "";
			}
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string data, string signValue, string certValue, short option1, string option2, short option3, short option4)
        {
			try
			{
				// Only the data, certificate and signature are passed, with 0; the four option
				// arguments are not used. A result equal to the 4504 table string returns the 4400
				// string, any other result returns the 4504 string, and the catch returns the 4504
				// string as well.
				object verifyResult = caClient.GetType().InvokeMember(ResourceStrings.StringTable.GetString(694808), System.Reflection.BindingFlags.InvokeMethod, null, caClient, new object[]{data,certValue,signValue,0});
				if (System.Convert.ToString(verifyResult) == ResourceStrings.StringTable.GetString(4504))
				{
					return ResourceStrings.StringTable.GetString(4400);
				}
				else
				{
					return ResourceStrings.StringTable.GetString(4504);
				}
			}
			catch (System.Exception ex)
			{
				// The log entry carries the data, signature and certificate values, each after its
				// own table label.
				ShowLog(ResourceStrings.StringTable.GetString(995522) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(993480) + ex.StackTrace + ResourceStrings.StringTable.GetString(11418) + data + ResourceStrings.StringTable.GetString(24196) + signValue + ResourceStrings.StringTable.GetString(24218) + certValue);
				return ResourceStrings.StringTable.GetString(4504);
			}
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string data, string signValue, string certValue)
        {
			try
			{
				// Unlike the other methods, this one creates the client itself from the same CLSID
				// when it is missing, so it works without CAInit; the new object stays in caClient
				// for later calls.
				if ((caClient == null))
				{
					Type clientType = System.Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(106384)));
					caClient = System.Activator.CreateInstance(clientType);
				}
				// The server address comes from app config and goes to the member CertInit calls
				// with a fixed string, followed by the same readiness call, whose result is
				// ignored here. A missing key passes null as the argument.
				string serverSetting = System.Configuration.ConfigurationManager.AppSettings[ResourceStrings.StringTable.GetString(995552)];
				caClient.GetType().InvokeMember(ResourceStrings.StringTable.GetString(106524), System.Reflection.BindingFlags.InvokeMethod, null, caClient, new object[]{serverSetting});
				caClient.GetType().InvokeMember(ResourceStrings.StringTable.GetString(237186), System.Reflection.BindingFlags.InvokeMethod, null, caClient, new object[]{ResourceStrings.StringTable.GetString(995076)});
				// The mapping differs from DataVerify: a result equal to the 4504 string returns
				// 4504, any other non-empty result returns 4400, and an empty one returns 4504. A
				// null result throws in ToString and also ends at 4504.
				object verifyResult = caClient.GetType().InvokeMember(ResourceStrings.StringTable.GetString(694808), System.Reflection.BindingFlags.InvokeMethod, null, caClient, new object[]{data,certValue,signValue,0});
				if (!System.String.IsNullOrEmpty(verifyResult.ToString()))
				{
					if ((verifyResult.ToString() == ResourceStrings.StringTable.GetString(4504)))
					{
						return ResourceStrings.StringTable.GetString(4504);
					}
					else
					{
						return ResourceStrings.StringTable.GetString(4400);
					}
				}
				else
				{
					return ResourceStrings.StringTable.GetString(4504);
				}
			}
			catch (System.Exception ex)
			{
				// Errors here go through WriteLog at Info level, not through ShowLog.
				WriteLog(NorvoBex.CABase.LogLevel.Info, ResourceStrings.StringTable.GetString(698200) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(697706) + ex.StackTrace);
				return ResourceStrings.StringTable.GetString(4504);
			}
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
        {
			try
			{
				// GetEncryptSK reads the same member when no certificate file exists.
				return caClient.GetType().InvokeMember(ResourceStrings.StringTable.GetString(107608), System.Reflection.BindingFlags.InvokeMethod, null, caClient, null).ToString();
			}
			catch (System.Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.GetString(995582) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(993480) + ex.StackTrace);
				return "";
			}
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string data, string certFile)
        {
			// The data is split into 100-character chunks that are encrypted one at a time. For
			// 250 characters the loop takes 0–99 and 100–199, and the tail check adds the last 50;
			// exactly 100 characters takes the else branch as one chunk. Null data throws here,
			// outside any try, so the exception reaches the caller.
			System.Collections.Generic.List<string> chunks = new System.Collections.Generic.List<string>();
			if (data.Length > 100)
			{
				string chunk = "";
				int index = 0;
				for (index = 0; index < data.Length / 100; index++)
				{
					chunk = data.Substring(index * 100, 100);
					chunks.Add(chunk);
				}
				// index here equals data.Length / 100 after the loop, so this takes whatever
				// remains after the full chunks, if anything does.
				if (index * 100 < data.Length)
				{
					chunk = data.Substring(index * 100, data.Length - index * 100);
					chunks.Add(chunk);
				}
			}
			else
			{
				chunks.Add(data);
			}
			// When certFile names an existing file, its text with several table strings removed
			// serves as the certificate; otherwise the certificate comes from the client.
			// File.Exists returns false for a null or invalid path, which selects the client
			// branch.
			if (System.IO.File.Exists(certFile))
			{
				try
				{
					ShowLog(ResourceStrings.StringTable.GetString(995628));
					string certContent = System.IO.File.ReadAllText(certFile)
					.Replace(ResourceStrings.StringTable.GetString(752), "")
					.Replace(ResourceStrings.StringTable.GetString(810), "")
					.Replace(ResourceStrings.StringTable.GetString(2252), "");
					certContent = certContent.Replace(ResourceStrings.StringTable.GetString(864), "");
					certContent = certContent.Replace(ResourceStrings.StringTable.GetString(870), "");
					string encrypted = "";
					foreach (string part in chunks)
					{
						// Each encrypted chunk is followed by the separator table string, so the
						// joined text carries one separator per chunk, the last one included.
						encrypted = encrypted + caClient.GetType().InvokeMember(ResourceStrings.StringTable.GetString(107696), System.Reflection.BindingFlags.InvokeMethod, null, caClient, new object[]{part,certContent,0}).ToString() + ResourceStrings.StringTable.GetString(11694);
					}
					string joined = encrypted;
					{
						// TrimEnd removes only trailing '★' characters, so the final separator
						// goes away only as far as it consists of that character, along with any
						// '★' that ends the last chunk's output.
						encrypted = joined.TrimEnd('★');
						return encrypted;
					}
				}
				catch (System.Exception ex)
				{
					ShowLog(ResourceStrings.StringTable.GetString(995664) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(993480) + ex.StackTrace);
					return "";
				}
			}
			else
			{
				try
				{
					ShowLog(ResourceStrings.StringTable.GetString(995702));
					string encryptCert = caClient.GetType().InvokeMember(ResourceStrings.StringTable.GetString(107608), System.Reflection.BindingFlags.InvokeMethod, null, caClient, null).ToString();
					string encrypted = "";
					foreach (string part in chunks)
					{
						// Same per-chunk encryption as the file branch, with the certificate from
						// the encryption member and 0 as the flag.
						encrypted = encrypted + caClient.GetType().InvokeMember(ResourceStrings.StringTable.GetString(107696), System.Reflection.BindingFlags.InvokeMethod, null, caClient, new object[]{part,encryptCert,0}).ToString() + ResourceStrings.StringTable.GetString(11694);
					}
					string joined = encrypted;
					{
						encrypted = joined.TrimEnd('★');
						return encrypted;
					}
				}
				catch (System.Exception ex)
				{
					ShowLog(ResourceStrings.StringTable.GetString(995738) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(993480) + ex.StackTrace);
					return "";
				}
			}
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string data)
        {
			try
			{
				string[] parts = null;
				// The text is split on the separator GetEncryptSK inserts when it is present,
				// otherwise on a second table string. Empty pieces, for example after a trailing
				// separator, are still passed to the decrypt member.
				bool hasSeparator = data.Contains(ResourceStrings.StringTable.GetString(11694));
				if ((hasSeparator == true))
				{
					parts = data.Split(new string[]{ResourceStrings.StringTable.GetString(11694)}, System.StringSplitOptions.None);
				}
				else
				{
					parts = data.Split(new string[]{ResourceStrings.StringTable.GetString(3714)}, System.StringSplitOptions.None);
				}
				string decrypted = "";
				for (int index = 0; index < parts.Length; index++)
				{
					// Pieces are decrypted with flag 0 and joined in their original order; the
					// first piece that decrypts to an empty string makes the whole result "".
					string part = caClient.GetType().InvokeMember(ResourceStrings.StringTable.GetString(107826), System.Reflection.BindingFlags.InvokeMethod, null, caClient, new object[]{parts[index],0}).ToString();
					if (System.String.IsNullOrEmpty(part))
					{
						return "";
					}
					decrypted = decrypted + part;
				}
				return decrypted;
			}
			catch (System.Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.GetString(995776) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.GetString(993480) + ex.StackTrace);
				return "";
			}
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            // The server address is spliced into the emitted text in three places. Issuers come
            // from the config key when it is non-empty, otherwise from the same table default
            // CertInit uses, so without that key both methods produce the same Base64.
            string serverSetting = ConfigurationManager.AppSettings[ResourceStrings.StringTable.GetString(995552)];
            string issuerSetting = ConfigurationManager.AppSettings[ResourceStrings.StringTable.GetString(995810)];
	        string[] issuers = null;
	        if(!String.IsNullOrEmpty(issuerSetting))
	        {
	            issuers=issuerSetting.Split(';');
            }
            else
            {
                string issuerList = ResourceStrings.StringTable.GetString(993512);
	            issuers = issuerList.Split(';');
	        }

	        XmlDocument doc = new XmlDocument();
	        XmlElement root = doc.CreateElement(ResourceStrings.StringTable.GetString(722594));
	        doc.AppendChild(root);
	        for (int index = 0; index < issuers.Length; index++)
	        {
	            XmlElement item = doc.CreateElement(ResourceStrings.StringTable.GetString(722622));
	            root.AppendChild(item);
	            XmlElement nameNode = doc.CreateElement(ResourceStrings.StringTable.GetString(722648));
	            nameNode.InnerText = issuers[index];
	            item.AppendChild(nameNode);
	            XmlElement valueNode = doc.CreateElement(ResourceStrings.StringTable.GetString(722664));
	            valueNode.InnerText = ResourceStrings.StringTable.GetString(20854);
	            item.AppendChild(valueNode);
	        }
	        Encoding encoding = System.Text.Encoding.GetEncoding(ResourceStrings.StringTable.GetString(722676));
	        byte[] docBytes = encoding.GetBytes(doc.InnerXml.ToString());
	        string base64 = System.Convert.ToBase64String(docBytes, 0, docBytes.Length);
            // The emitted lines come out in the order they are appended; the first one holds the
            // server address and the Base64 issuer filter.
            script.AppendLine(ResourceStrings.StringTable.GetString(107896) + serverSetting + ResourceStrings.StringTable.GetString(995830) + base64 + ResourceStrings.StringTable.GetString(996032));
            script.AppendLine(ResourceStrings.StringTable.GetString(996162));
            script.AppendLine(ResourceStrings.StringTable.GetString(996530));
            script.AppendLine(ResourceStrings.StringTable.GetString(109058));
            script.AppendLine(ResourceStrings.StringTable.GetString(109402));
            script.AppendLine(ResourceStrings.StringTable.GetString(997204));
            script.AppendLine(ResourceStrings.StringTable.GetString(110108));
            script.AppendLine(ResourceStrings.StringTable.GetString(997580));
            script.AppendLine(ResourceStrings.StringTable.GetString(997936) + serverSetting + ResourceStrings.StringTable.GetString(998106));
            script.AppendLine(ResourceStrings.StringTable.GetString(998358));
            script.AppendLine(ResourceStrings.StringTable.GetString(696146));
            script.AppendLine(ResourceStrings.StringTable.GetString(998846));
            script.AppendLine(ResourceStrings.StringTable.GetString(112666) + serverSetting + ResourceStrings.StringTable.GetString(1000088));
            script.AppendLine(ResourceStrings.StringTable.GetString(549442));
            script.AppendLine(ResourceStrings.StringTable.GetString(1000854));
            script.AppendLine(ResourceStrings.StringTable.GetString(1001168));
            script.AppendLine(ResourceStrings.StringTable.GetString(1001362));
            return script;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
        {
            // Three fixed table strings, one per line; neither config nor caClient is read.
            StringBuilder markup = new StringBuilder();
            markup.AppendLine(ResourceStrings.StringTable.GetString(726524));
            markup.AppendLine(ResourceStrings.StringTable.GetString(469844));
            markup.AppendLine(ResourceStrings.StringTable.GetString(469636));
            return markup;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
        {
            // Both this method and EpClientAxdName hand back empty results, so callers get no
            // extra script and no control name from this provider.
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
            // The same table string fills each issuer's value node in CertInit and EpClientJS.
            return ResourceStrings.StringTable.GetString(20854);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNum()
        {
            CertXClass certXClass = null;
            try
            {
                // A separate CertXClass instance is created for each call and queried with
                // argument 0; caClient plays no part. Exceptions are rethrown to the caller, and
                // the finally block only clears the local reference.
                certXClass = new CertXClass();
                return certXClass.Alvorio_GetDevSN(0).ToString();
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                certXClass = null;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string pin)
        {
            System.Windows.Forms.Form form = null;
            try
            {
                // Follows the designer pattern of BeginInit, adding the control to a form, then
                // EndInit before any control method is called; the form is never shown. The
                // control's result 1 gives 1, any other value 0, and an exception 2.
                AxDocEdit axDocEdit = new AxDocEdit();
                form = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).BeginInit();
                form.Controls.Add(axDocEdit);
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).EndInit();
                int res = axDocEdit.CheckUserPin(28, pin, "");
                if (res == 1)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (System.Exception)
            {
                return 2;
            }
            finally
            {
                // Only the local reference is cleared; the form and the control are not disposed
                // here.
                form = null;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
        {
            // Constant certificate type for this provider; no logic here depends on it.
            return 1;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            System.Collections.Generic.Dictionary<string, string> t_SignInfo = new System.Collections.Generic.Dictionary<string, string>();
            // Three fixed key/value pairs from the table; Dictionary.Add throws on a repeated key,
            // so the three key strings must differ.
            t_SignInfo.Add(ResourceStrings.StringTable.GetString(21008), ResourceStrings.StringTable.GetString(21020));
            t_SignInfo.Add(ResourceStrings.StringTable.GetString(21032), ResourceStrings.StringTable.GetString(1002020));
            t_SignInfo.Add(ResourceStrings.StringTable.GetString(23024), ResourceStrings.StringTable.GetString(1004792));
            return t_SignInfo;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckPinLevel()
        {
            // Constant PIN level, returned without any check.
            return 9;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
		public override string CheckCert()
        {
            try
            {
                // No certificate is examined; the 4400 string comes back unless the table lookup
                // itself throws.
                return ResourceStrings.StringTable.GetString(4400);
            }
            catch (System.Exception)
            {
                return ResourceStrings.StringTable.GetString(4504);
            }
        }
        #endregion
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CertificateClient3()
        {
            // caClient is left null here, so CAInit has to run before every certificate method
            // except DataVerifyOnServer.
            progIds = new string[] { "", "" };
        }

    }
}
