/*
 * Implements a certificate provider whose only working operations are wrapping and unwrapping a
 * session key through types found by reflection in aspitria.dll. That library is loaded from the
 * web site root when an HTTP request is active, otherwise from the desktop startup folder.
 * GetEncryptSK loads a certificate into an operation object, hands it to each property object,
 * sets the session key as CertificateID and reads back ReqKey. GetDecryptSK runs the inverse: it
 * writes the wrapped key with SetReqKey2 and reads CertificateID. The certificate, signing and
 * client-script members hold no state and return fixed values.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace CertificateSigning8
{
	internal class CertificateProvider13 : NorvoBex.CommonCA
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 91;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return this.progIds;
		}

		/// <summary>
		/// Both init methods ignore their arguments and return 1 without storing anything, so the
		/// certificate getters below return empty strings whatever was passed here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int caType)
		{
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int caType, string certificate, string password)
		{
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string field)
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string data, short mode)
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string data, string signature, string certificate, short dataType, string extra, short mode, short flag)
		{
			// Both verification overloads perform no check and return the same fixed message text
			// in place of a verification result.
			return "验证签名必须到签名服务器进行";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string data, string signature, string certificate)
		{
			return "验证签名必须到签名服务器进行";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string sessionKey, string certificatePath)
		{
			string libFolder = "";
			// HttpContext.Current is non-null only inside a web request; MapPath("\\") then gives
			// the site root, and outside a request the executable's startup folder is used
			// instead.
			if (System.Web.HttpContext.Current != null)
			{
				libFolder = System.Web.HttpContext.Current.Server.MapPath("\\");
			}
			else
			{
				libFolder = System.Windows.Forms.Application.StartupPath;
			}
			System.Reflection.Assembly assembly;
			try
			{
				assembly = System.Reflection.Assembly.LoadFile(libFolder + "\\aspitria.dll");
			}
			catch
			{
				// Any load failure becomes AlvorioCAException with code 0; errors from reading the
				// certificate file on the next line are not wrapped and propagate as thrown.
				throw new NorvoBex.AlvorioCAException(0, "Can't find aspitria.dll", null);
			}
			string certText = System.IO.File.ReadAllText(certificatePath);
			object cerOp = null;
			foreach (System.Type type in assembly.GetTypes())
			{
				// Every type implementing this interface is created and loaded with the
				// certificate, and cerOp keeps only the last one; if none matches, cerOp stays null
				// and is still passed on to GetCertificate2.
				if (type.GetInterface("AspitriaComLib.IAspitriaCerOp") != null)
				{
					cerOp = Activator.CreateInstance(type);
					cerOp.GetType().InvokeMember("SetCertificate2", System.Reflection.BindingFlags.InvokeMethod, null, cerOp, new object[]
					{
						certText
					});
				}
			}
			string result = "";
			// For each property type, the operation object is attached through GetCertificate2,
			// the session key is set as CertificateID and ReqKey(0) is called; result keeps only
			// the last type's output and stays empty if no type matches.
			foreach (System.Type assemblyType in assembly.GetTypes())
			{
				if (assemblyType.GetInterface("AspitriaComLib.IAspitriaCerProp") != null)
				{
					object cerProp = Activator.CreateInstance(assemblyType);
					object value = cerProp.GetType().InvokeMember("AspitriaCerOp", System.Reflection.BindingFlags.GetProperty, null, cerProp, null);
					value.GetType().InvokeMember("GetCertificate2", System.Reflection.BindingFlags.InvokeMethod, null, value, new object[]
					{
						cerOp
					});
					cerProp.GetType().GetProperty("CertificateID").SetValue(cerProp, sessionKey, null);
					result = cerProp.GetType().InvokeMember("ReqKey", System.Reflection.BindingFlags.InvokeMethod, null, cerProp, new object[]
					{
						0
					}).ToString();
				}
			}
			// Only the header and footer markers are removed, so any line breaks around the key
			// body remain in the returned string.
			return result.Replace("-----BEGIN AI 11 KEY-----", "").Replace("-----END AI 11 KEY-----", "");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string encryptedKey)
		{
			string libFolder = "";
			if (System.Web.HttpContext.Current != null)
			{
				libFolder = System.Web.HttpContext.Current.Server.MapPath("\\");
			}
			else
			{
				libFolder = System.Windows.Forms.Application.StartupPath;
			}
			System.Reflection.Assembly assembly;
			try
			{
				assembly = System.Reflection.Assembly.LoadFile(libFolder + "\\aspitria.dll");
			}
			catch
			{
				// Unlike GetEncryptSK, a load failure here is reported as a plain Exception, not
				// AlvorioCAException.
				throw new Exception("Can't find aspitria.dll");
			}
			// The certificate comes from the fixed aspitria.enc file beside the library, not from
			// the caller, and the operation type is taken by name instead of by interface scan.
			string certText = System.IO.File.ReadAllText(libFolder + "\\aspitria.enc");
			object cerOp = Activator.CreateInstance(assembly.GetType("AspitriaComLib.CKeyAgreementClass"));
			cerOp.GetType().InvokeMember("SetCertificate2", System.Reflection.BindingFlags.InvokeMethod, null, cerOp, new object[]
			{
				certText
			});
			assembly.GetTypes();
			string result = "";
			foreach (System.Type type in assembly.GetTypes())
			{
				if (type.GetInterface("AspitriaComLib.IAspitriaCerProp") != null)
				{
					object cerProp = Activator.CreateInstance(type);
					object propCerOp = cerProp.GetType().InvokeMember("AspitriaCerOp", System.Reflection.BindingFlags.GetProperty, null, cerProp, null);
					propCerOp.GetType().InvokeMember("GetCertificate2", System.Reflection.BindingFlags.InvokeMethod, null, propCerOp, new object[]
					{
						cerOp
					});
					// Inverse of GetEncryptSK: the wrapped key goes in through SetReqKey2 and the
					// unwrapped value is read from CertificateID, again keeping only the last
					// matching type's result.
					cerProp.GetType().InvokeMember("SetReqKey2", System.Reflection.BindingFlags.InvokeMethod, null, cerProp, new object[]
					{
						encryptedKey
					});
					result = cerProp.GetType().InvokeMember("CertificateID", System.Reflection.BindingFlags.GetProperty, null, cerProp, null).ToString();
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			// Each client-script builder returns a new empty StringBuilder per call, so callers
			// can append to it without affecting later calls.
			return new StringBuilder();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			return new StringBuilder();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string pin)
		{
			// Returns 2 for any pin, including null.
			return 2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CertificateProvider13()
		{
			// GetProgID returns this same array instance, so a caller that changes its elements
			// changes what later calls see.
			this.progIds = new string[]
			{
				"",
				""
			};
		}

		private string[] progIds;
	}
}
