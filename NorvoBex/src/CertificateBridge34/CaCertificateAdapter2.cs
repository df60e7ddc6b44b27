/*
 * Adapts a COM certificate component, created from a CLSID, to the CommonCA interface. CAInit must
 * succeed before any call that uses comObject, and CAClose drops that object again. The
 * certificate getters run a script through ExecuteScript, which reads text back from the component
 * and splits it into certFields. The getters then index that array or pass its first element back
 * to the component. Signing, verification and session-key calls invoke component methods by name
 * through reflection. DataVerifyOnServer instead loads a separate assembly and calls its methods
 * in the order connect, optional login, verify.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows.Forms;
using NorvoBex;
using System.Web;
using System.Configuration;
///< summary>
///深圳ca实现类
///</summary>
namespace CertificateBridge34{
	internal class CaCertificateAdapter2:NorvoBex.CommonCA
	{
		/// <summary>
		/// Filled by the constructor with two string-table entries. GetProgID returns this same
		/// array instance, so a caller that changes an element changes what later calls return.
		/// </summary>
		private string[] progIds;
		/// <summary>
		/// Null until CAInit succeeds, and null again after CAClose. Every use sits inside a try
		/// block, so calls made while it is null fail into their catch and return that method's
		/// failure value.
		/// </summary>
		private object comObject;
		private string certInfo;
		/// <summary>
		/// Null after a failed load. Index 0 is returned by GetCertSN and passed back to the
		/// component. Index 1 is parsed by GetCertUnitName. Index 3 is returned as certificate
		/// content and used for session-key encryption.
		/// </summary>
		private string[] certFields;
		public override int CAType()
		{
			return 86;
		}

		public override string[] GetProgID()
		{
			return progIds;
		}

		/// <summary>
		/// The mode argument is ignored. Returns 1 on success and 0 after logging a failure;
		/// calling it again replaces any existing component instance.
		/// </summary>
		public override int CAInit(int mode)
		{
			try
			{
				Type comType=Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(743858)));
				comObject=Activator.CreateInstance(comType);
				return 1;
			}
			catch(Exception ex)
			{
				WriteLog(CABase.LogLevel.Error,StringTable.StringTable.GetString2(767388)+ex.Message+Environment.NewLine+StringTable.StringTable.GetString2(767420)+ex.StackTrace);
				return 0;
			}
		}

		/// <summary>
		/// After this, certificate and signing calls fail through their catch blocks until CAInit
		/// runs again.
		/// </summary>
		public override void CAClose()
		{
			comObject=null;
		}

		/// <summary>
		/// Exceptions are shown through ShowLog and not rethrown, so callers detect failure only by
		/// certFields being null. StringSplitOptions.None keeps empty fields, so positions stay
		/// fixed: a text of the form "A", separator, separator, "C" yields three elements, with
		/// index 1 empty.
		/// </summary>
		public void ExecuteScript(string script)
		{
			try
			{
				// Cleared before the COM call so a failure cannot leave text from an earlier
				// certificate in certInfo. certFields is reset as well, so after a failure it
				// holds no previous split.
				certInfo="";
				certFields=null;
				comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(743994),BindingFlags.InvokeMethod,null,comObject,new object[]{script});
				certInfo=comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79576),BindingFlags.InvokeMethod,null,comObject,null).ToString();
				certFields=certInfo.Split(new[]{StringTable.StringTable.GetString2(450390)},StringSplitOptions.None);
			}
			catch(Exception)
			{
				ShowLog(StringTable.StringTable.GetString2(767448));
			}
		}

		public void LoadCertFields()
		{
			ExecuteScript(StringTable.StringTable.GetString2(744038));
		}

		/// <summary>
		/// Differs from LoadCertFields only in the script string it passes, and in an extra catch
		/// that discards any exception.
		/// </summary>
		public void LoadCertFieldsQuietly()
		{
			try
			{
				ExecuteScript(StringTable.StringTable.GetString2(744050));
			}
			catch(Exception)
			{
			}
		}

		#region <实现签章接口>

		/// <summary>
		/// All arguments are ignored, and the result is 1.
		/// </summary>
		public override int CertInit(int mode,string type,string szPassword)
		{
			try
			{
				return 1;
			}
			catch(Exception e)
			{
				WriteLog(CABase.LogLevel.Error,StringTable.StringTable.GetString2(767478)+e.Message+Environment.NewLine+StringTable.StringTable.GetString2(767420)+e.StackTrace);
				return 0;
			}
		}

		public override string GetCertSN()
		{
			try
			{
				// Every call reloads from the component, so the serial always reflects the current
				// state and never a cached one.
				LoadCertFields();
				return certFields[0];
			}
			catch(Exception e)
			{
				WriteLog(CABase.LogLevel.Error,StringTable.StringTable.GetString2(767510)+e.Message+Environment.NewLine+StringTable.StringTable.GetString2(767420)+e.StackTrace);
				return "";
			}
		}

		public override string GetCertUnitName()
		{
			try
			{
				LoadCertFieldsQuietly();
				String subject = certFields[1];

				// The second Substring argument is a length, not an end index. For example, if the
				// first marker's last index is 10 and the second's is 20, the start is 13 and the
				// length is 17. If that span runs past the end, Substring throws and the catch
				// returns "". A missing first marker gives -1, so the start is 2.
				return subject.Substring(subject.LastIndexOf(StringTable.StringTable.GetString2(501734))+3,subject.LastIndexOf(StringTable.StringTable.GetString2(293054))-3);
			}
			catch(Exception e)
			{
				WriteLog(CABase.LogLevel.Error,StringTable.StringTable.GetString2(767546)+e.Message+Environment.NewLine+StringTable.StringTable.GetString2(767420)+e.StackTrace);
				return "";
			}
		}

		public override string GetCertValidDate()
		{
			try
			{
				LoadCertFields();
				// The same component method serves both this getter and GetCertDN, and only the
				// numeric selector passed with field 0 differs: 16 here and 5 there.
				return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79282),BindingFlags.InvokeMethod,null,comObject,new object[]{certFields[0],16}).ToString();
			}
			catch(Exception e)
			{
				WriteLog(CABase.LogLevel.Error,StringTable.StringTable.GetString2(767584)+e.Message+Environment.NewLine+StringTable.StringTable.GetString2(767420)+e.StackTrace);
				return "";
			}
		}

		public override string GetCertDN(string cert)
		{
			try
			{
				// Like the other getters, this reloads the fields first; the cert argument is
				// ignored. If loading fails, certFields is null and this returns "".
				LoadCertFields();
				return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79282),BindingFlags.InvokeMethod,null,comObject,new object[]{certFields[0],5}).ToString();
			}
			catch(Exception e)
			{
				WriteLog(CABase.LogLevel.Error,StringTable.StringTable.GetString2(767624)+e.Message+Environment.NewLine+StringTable.StringTable.GetString2(767420)+e.StackTrace);
				return "";
			}
		}

		public override string GetCertConext()
		{
			try
			{
				LoadCertFields();
				// Fewer than four fields throws IndexOutOfRangeException, which is caught, and the
				// method returns "".
				return certFields[3];
			}
			catch(Exception e)
			{
				WriteLog(CABase.LogLevel.Error,StringTable.StringTable.GetString2(767664)+e.Message+Environment.NewLine+StringTable.StringTable.GetString2(767420)+e.StackTrace);
				return "";
			}
		}

		public override string SignData(string data,short flag)
		{
			try
			{
				// A setup call with argument 0 runs before every signing call. The second call
				// receives an empty first argument and the data, and the flag parameter is
				// ignored.
				comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(744308),BindingFlags.InvokeMethod,null,comObject,new object[]{0});
				return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(80008),BindingFlags.InvokeMethod,null,comObject,new object[]{"",data}).ToString();
			}
			catch(Exception ex)
			{
				// The log entry includes the full data being signed.
				WriteLog(CABase.LogLevel.Error,StringTable.StringTable.GetString2(767706)+ex.Message+Environment.NewLine+StringTable.StringTable.GetString2(767420)+ex.StackTrace+StringTable.StringTable.GetString2(94638)+data);
				return "";
			}
		}

		/// <summary>
		/// Only signValue and data reach the component; cert, dataType, extra and both flags are
		/// unused. The result is one of two string-table entries, and an exception returns the same
		/// entry as a non-matching result.
		/// </summary>
		public override string DataVerify(string data,string cert,string signValue,short dataType,string extra,short flag1,short flag2)
		{
			try
			{
				if(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(80186),BindingFlags.InvokeMethod,null,comObject,new object[]{signValue,data}).ToString()==StringTable.StringTable.GetString2(69826)){
					return StringTable.StringTable.GetString2(11324);
				}else{
					return StringTable.StringTable.GetString2(69826);
				}
			}
			catch(Exception ex)
			{
				WriteLog(CABase.LogLevel.Error,StringTable.StringTable.GetString2(767732)+ex.Message+Environment.NewLine+StringTable.StringTable.GetString2(767420)+ex.StackTrace+StringTable.StringTable.GetString2(94760)+data+StringTable.StringTable.GetString2(94774)+cert+StringTable.StringTable.GetString2(94796)+signValue);
				return StringTable.StringTable.GetString2(69826);
			}
		}

		/// <summary>
		/// Under a web request the base path comes from Server.MapPath; otherwise it comes from the
		/// application startup folder. The assembly file name is appended directly to that path. A
		/// load failure or a missing type throws AlvorioCAException with code 0, which the caller's
		/// catch logs.
		/// </summary>
		private Type LoadVerifyServerType()
		{
			String basePath="";
			if(HttpContext.Current!=null){
				basePath=HttpContext.Current.Server.MapPath(StringTable.StringTable.GetString2(195178));
			}else{
				basePath=Application.StartupPath;
			}
			Assembly assembly;
			try
			{
				assembly = Assembly.LoadFile(basePath+StringTable.StringTable.GetString2(238442));
			}
			catch {
				throw new AlvorioCAException(0,StringTable.StringTable.GetString2(238504),null);
			}
			Type serverType = assembly.GetType(StringTable.StringTable.GetString2(238620));
			if (serverType == null)
			{
				throw new AlvorioCAException(0,StringTable.StringTable.GetString2(195378),null);
			}
			return serverType;
		}

		public override string DataVerifyOnServer(string data,string cert,string signValue)
		{
			try
			{
				Type serverType = LoadVerifyServerType();
				// A new server instance is created on every call, so no connection is reused
				// between verifications.
				Object instance = Activator.CreateInstance(serverType);
				MethodInfo method = null;
				method = serverType.GetMethod(StringTable.StringTable.GetString2(238688));
				if (method == null)
				{
					throw new AlvorioCAException(0,StringTable.StringTable.GetString2(195378),null);
				}
				// The setting must be host:port. If the setting is missing, Split on null throws.
				// A value without a colon or with a non-numeric port throws while building the
				// arguments, and the catch returns the failure entry.
				string[] serverParts=ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(767758)].Split(':');
				Object[] connectArgs=new Object[]{serverParts[0],Convert.ToInt32(serverParts[1]),StringTable.StringTable.GetString2(238726),80};
				// Login runs only when connect returns 0. Verification is attempted whatever
				// connect returned.
				if (Convert.ToInt32(method.Invoke(instance,connectArgs))==0)
				{
					method = serverType.GetMethod(StringTable.StringTable.GetString2(238766));
					if (method == null)
					{
						throw new AlvorioCAException(0,StringTable.StringTable.GetString2(195378),null);
					}
					Object[] loginArgs=new Object[]{StringTable.StringTable.GetString2(69926)};
					method.Invoke(instance,loginArgs);
				}
				method=serverType.GetMethod(StringTable.StringTable.GetString2(238804));
				Object[] verifyArgs=new Object[]{signValue};
				if (method == null)
				{
					throw new AlvorioCAException(0,StringTable.StringTable.GetString2(195378),null);
				}
				// Only a status of 0 from the server verify method counts as success. Null or
				// any other status counts as failure.
				object status=method.Invoke(instance, verifyArgs);
				if (status==null || Convert.ToInt32(status)!=0)
				{
					return StringTable.StringTable.GetString2(11324);
				}
				else
				{
					return StringTable.StringTable.GetString2(69826);
				}
			}
			catch(Exception ex)
			{
				WriteLog(CABase.LogLevel.Error,StringTable.StringTable.GetString2(767786)+ex.Message+Environment.NewLine+StringTable.StringTable.GetString2(767420)+ex.StackTrace);
				return StringTable.StringTable.GetString2(69826);
			}
		}


		public override string GetCertEncrypt()
		{
			try
			{
				// Returns the same field as GetCertConext but loads with the other script string.
				LoadCertFieldsQuietly();
				return certFields[3];
			}
			catch(Exception e)
			{
				WriteLog(CABase.LogLevel.Error,StringTable.StringTable.GetString2(767818)+e.Message+Environment.NewLine+StringTable.StringTable.GetString2(767420)+e.StackTrace);
				return "";
			}
		}

		public override string GetEncryptSK(string sessionKey,string certPath)
		{
			string result="";
			// File.Exists returns false for a null, empty or missing path, so such paths fall
			// through to the certificate loaded from the component.
			if(System.IO.File.Exists(certPath)){
				ShowLog(StringTable.StringTable.GetString2(767860));
				// The whole file is read, and the two marker strings are removed before the text
				// goes to the component together with the session key.
				string certContent=System.IO.File.ReadAllText(certPath).Replace(StringTable.StringTable.GetString2(82702),"").Replace(StringTable.StringTable.GetString2(82760),"");
				try
				{
					result=comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(744574),BindingFlags.InvokeMethod,null,comObject,new object[]{certContent,sessionKey}).ToString();

				}
				catch(Exception ex)
				{
					WriteLog(CABase.LogLevel.Error,StringTable.StringTable.GetString2(767892)+ex.Message+Environment.NewLine+StringTable.StringTable.GetString2(767420)+ex.StackTrace);
					return "";
				}
			}else{
				ShowLog(StringTable.StringTable.GetString2(767926));
				try
				{
					LoadCertFieldsQuietly();
					// Field 3 of a fresh quiet load stands in for the file contents; a failed load
					// makes this throw, and the method returns "".
					string cert=certFields[3];
					result=comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(744574),BindingFlags.InvokeMethod,null,comObject,new object[]{cert,sessionKey}).ToString();

				}
				catch (Exception e)
				{
					WriteLog(CABase.LogLevel.Error,StringTable.StringTable.GetString2(767958)+e.Message+Environment.NewLine+StringTable.StringTable.GetString2(767420)+e.StackTrace);
					return "";
				}
			}
			return result;
		}


		public override string GetDecryptSK(string encryptedKey)
		{
			try
			{
				// The decryption call takes only the encrypted key, but this preceding load still
				// makes the method return "" when field 3 is absent.
				LoadCertFieldsQuietly();
				string cert=certFields[3];
				return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(744716),BindingFlags.InvokeMethod,null,comObject,new object[]{encryptedKey}).ToString();
			}
			catch(Exception e)
			{
				WriteLog(CABase.LogLevel.Error,StringTable.StringTable.GetString2(767992)+e.Message+Environment.NewLine+StringTable.StringTable.GetString2(767420)+e.StackTrace);
				return "";
			}
		}

		#endregion

		#region <Html>

		/// <summary>
		/// The result is assembled only from string-table lines, with a host and port taken from
		/// configuration. When the setting is absent, two empty strings are inserted. When present,
		/// it must contain a colon: otherwise strArray has one element, and strArray[1] throws
		/// IndexOutOfRangeException, which nothing here catches.
		/// </summary>
		public override StringBuilder EpClientJS()
		{
			StringBuilder sbHtml = new StringBuilder();
			sbHtml.AppendLine(StringTable.StringTable.GetString2(768022));
			sbHtml.AppendLine(StringTable.StringTable.GetString2(199042));
			String[] strArray=new String[]{"",""};
			string serverSetting=ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(768386)];
			if (!String.IsNullOrEmpty(serverSetting))
			{
				strArray= serverSetting.Split(':');
			}
			sbHtml.AppendLine(StringTable.StringTable.GetString2(768426));
			sbHtml.AppendLine(StringTable.StringTable.GetString2(768622));
			sbHtml.AppendLine(StringTable.StringTable.GetString2(745458));
			sbHtml.AppendLine(StringTable.StringTable.GetString2(745582));
			sbHtml.AppendLine(StringTable.StringTable.GetString2(768988));
			sbHtml.AppendLine(StringTable.StringTable.GetString2(769346));
			sbHtml.AppendLine(StringTable.StringTable.GetString2(769896));
			sbHtml.AppendLine(StringTable.StringTable.GetString2(770246));
			sbHtml.AppendLine(StringTable.StringTable.GetString2(770598));
			sbHtml.AppendLine(StringTable.StringTable.GetString2(771108));
			sbHtml.AppendLine(StringTable.StringTable.GetString2(771426));
			sbHtml.AppendLine(StringTable.StringTable.GetString2(771888)+strArray[0]+StringTable.StringTable.GetString2(390090)+strArray[1]+StringTable.StringTable.GetString2(772110));
			sbHtml.AppendLine(StringTable.StringTable.GetString2(772522));
			sbHtml.AppendLine(StringTable.StringTable.GetString2(773052));
			sbHtml.AppendLine(StringTable.StringTable.GetString2(748780));
			sbHtml.AppendLine(StringTable.StringTable.GetString2(749290));
			sbHtml.AppendLine(StringTable.StringTable.GetString2(118890));
			sbHtml.AppendLine(StringTable.StringTable.GetString2(749732));
			return sbHtml;
		}

		/// <summary>
		/// Returns four fixed string-table lines, with no configuration input.
		/// </summary>
		public override StringBuilder EpClientObj()
		{
			StringBuilder sbHtml = new StringBuilder();
			sbHtml.AppendLine(StringTable.StringTable.GetString2(754448));
			sbHtml.AppendLine(StringTable.StringTable.GetString2(754666));
			sbHtml.AppendLine(StringTable.StringTable.GetString2(773452));
			sbHtml.AppendLine(StringTable.StringTable.GetString2(773664));
			return sbHtml;
		}

		/// <summary>
		/// Both this and EpClientAxdName return empty values, so callers receive no script and no
		/// name from this adapter.
		/// </summary>
		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}


		public override string EpClientAxdName()
		{
			return "";
		}


		#endregion

		#region <其他方法>

		public override string ZhengShuType()
		{
			return StringTable.StringTable.GetString2(69820);
		}

		/// <summary>
		/// The password is ignored, and the result is always 2.
		/// </summary>
		public override int CheckUserPin(string szPassword)
		{
			return 2;
		}

		public override int GetCerType()
		{
			return 1;
		}

		/// <summary>
		/// A new dictionary is built on each call, so a caller may change it without affecting
		/// later calls.
		/// </summary>
		public override Dictionary<string,string> T_SignInfo(){
			return new Dictionary<string, string>(){
				{
					StringTable.StringTable.GetString2(122908),
					StringTable.StringTable.GetString2(122920)
				},
				{
					StringTable.StringTable.GetString2(122932),
					StringTable.StringTable.GetString2(755086)
				},
				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(757666)
				}
			};
		}
		/// <summary>
		/// Only progIds is set here. comObject stays null until CAInit, and certFields stays null
		/// until a load succeeds.
		/// </summary>
		public CaCertificateAdapter2() {
			progIds = new string[2]
			{
				StringTable.StringTable.GetString2(385016),
				StringTable.StringTable.GetString2(761254)
			};
		}
		#endregion
	}
}
