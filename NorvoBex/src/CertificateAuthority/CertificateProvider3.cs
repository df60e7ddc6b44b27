/*
 * CertificateProvider3 is a CommonCA provider in which most certificate calls ignore their
 * arguments and return fixed values such as an empty string, 1, 2, 91 or a table string. Only
 * GetEncryptSK and GetDecryptSK do real work. Each loads an assembly from a base path, finds its
 * types through interface names read from ResourceStrings.StringTable, and drives them by
 * reflection. A key-provider object is initialized from key text, then each matching cipher object
 * receives it through its settings object. The only state is progIds, set once in the constructor,
 * and no call order is required because CAInit and CertInit only return 1.
 */
using NorvoBex;
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Windows.Forms;
namespace CertificateAuthority{

internal class CertificateProvider3 : NorvoBex.CommonCA
{
	/// <summary>
	/// Filled by the constructor with two table strings; GetProgID hands out this same array, so a
	/// caller that changes an element changes what later calls see.
	/// </summary>
	private string[] progIds;

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override int CAType()
	{
		return 91;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override string[] GetProgID()
	{
		return this.progIds;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override int CAInit(int option)
	{
		return 1;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override void CAClose()
	{
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override int CertInit(int option, string certInfo, string pin)
	{
		return 1;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override string GetCertSN()
	{
		return "";
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override string GetCertUnitName()
	{
		return "";
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override string GetCertValidDate()
	{
		return "";
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override string GetCertDN(string field)
	{
		return "";
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override string GetCertConext()
	{
		return "";
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override string SignData(string data, short mode)
	{
		return "";
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override string DataVerify(string data, string signature, string cert, short mode, string extra, short flag1, short flag2)
	{
		// All arguments are ignored and the same table string comes back on every call;
		// DataVerifyOnServer below does the same with another entry.
		return ResourceStrings.StringTable.tBpGVyvFAV(4400);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override string DataVerifyOnServer(string data, string signature, string cert)
	{
		return ResourceStrings.StringTable.tBpGVyvFAV(4504);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override string GetCertEncrypt()
	{
		return "";
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override string GetEncryptSK(string sessionKey, string certFile)
	{
		string basePath;
		// Inside a web request the base path is a server path mapped from a table string; outside
		// one, such as in a desktop host, it is the application's startup folder.
		if (HttpContext.Current != null)
		{
			basePath = HttpContext.Current.Server.MapPath(ResourceStrings.StringTable.tBpGVyvFAV(38320));
		}
		else
		{
			basePath = Application.StartupPath;
		}

		Assembly assembly;
		try
		{
			// The table entry is appended to the base path as is; this code inserts no path
			// separator between them.
			assembly = Assembly.LoadFile(basePath + ResourceStrings.StringTable.tBpGVyvFAV(1261972));
		}
		catch
		{
			// Any load failure, including a missing file or a bad image, is reported as a
			// AlvorioCAException with code 0, and the original exception is not kept.
			throw new AlvorioCAException(0, ResourceStrings.StringTable.tBpGVyvFAV(1262016), null);
		}

		// A failure reading certFile is not wrapped, so it reaches the caller as the original IO
		// exception, unlike the load failure above.
		string certText = File.ReadAllText(certFile);
		object keyProvider = null;
		// Every type implementing the first interface is created and initialized with the
		// certificate text, so with several matches keyProvider ends as the last one, and with
		// none it stays null and null is passed on below.
		foreach (Type type in assembly.GetTypes())
		{
			if (type.GetInterface(ResourceStrings.StringTable.tBpGVyvFAV(133586)) != null)
			{
				keyProvider = Activator.CreateInstance(type);
				keyProvider.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(1262114), BindingFlags.InvokeMethod, null, keyProvider, new object[1] { certText });
			}
		}

		string result = "";
		// For each cipher type: read its settings property, hand the key provider to the settings,
		// set a property to sessionKey, call a method with 0 and keep its text; the last match
		// wins, and no match leaves "".
		foreach (Type type in assembly.GetTypes())
		{
			if (type.GetInterface(ResourceStrings.StringTable.tBpGVyvFAV(1262130)) != null)
			{
				object cipher = Activator.CreateInstance(type);
				object settings = cipher.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(1262160), BindingFlags.GetProperty, null, cipher, null);
				settings.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(1262184), BindingFlags.InvokeMethod, null, settings, new object[1] { keyProvider });
				cipher.GetType().GetProperty(ResourceStrings.StringTable.tBpGVyvFAV(133568)).SetValue(cipher, sessionKey, null);
				result = cipher.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(1234756), BindingFlags.InvokeMethod, null, cipher, new object[1] { 0 }).ToString();
			}
		}
		// Two table strings are stripped from the output; if result were null from the loop, this
		// line would throw, but the loop only assigns ToString output.
		return result.Replace(ResourceStrings.StringTable.tBpGVyvFAV(864), "").Replace(ResourceStrings.StringTable.tBpGVyvFAV(870), "");
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override string GetDecryptSK(string encryptedKey)
	{
		string basePath;
		if (HttpContext.Current != null)
		{
			basePath = HttpContext.Current.Server.MapPath(ResourceStrings.StringTable.tBpGVyvFAV(38320));
		}
		else
		{
			basePath = Application.StartupPath;
		}

		Assembly assembly;
		try
		{
			assembly = Assembly.LoadFile(basePath + ResourceStrings.StringTable.tBpGVyvFAV(1261972));
		}
		catch
		{
			// Unlike GetEncryptSK, a load failure here surfaces as a plain Exception carrying a
			// table message.
			throw new Exception(ResourceStrings.StringTable.tBpGVyvFAV(1262194));
		}

		// The key text comes from a fixed file under the base path, not from a parameter, so the
		// file must exist there or ReadAllText throws.
		string keyFileText = File.ReadAllText(basePath + ResourceStrings.StringTable.tBpGVyvFAV(1262286));
		// The key-provider type is found by full name here rather than by scanning interfaces; if
		// the name is absent GetType returns null and CreateInstance throws ArgumentNullException.
		Type keyProviderType = assembly.GetType(ResourceStrings.StringTable.tBpGVyvFAV(1262318));
		object keyProvider = Activator.CreateInstance(keyProviderType);
		keyProvider.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(1262114), BindingFlags.InvokeMethod, null, keyProvider, new object[1] { keyFileText });
		string sessionKey = "";
		foreach (Type cipherType in assembly.GetTypes())
		{
			if (cipherType.GetInterface(ResourceStrings.StringTable.tBpGVyvFAV(1262130)) == null)
			{
				continue;
			}
			object cipher = Activator.CreateInstance(cipherType);
			object settings = cipher.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(1262160), BindingFlags.GetProperty, null, cipher, null);
			settings.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(1262184), BindingFlags.InvokeMethod, null, settings, new object[1] { keyProvider });
			// The same property that GetEncryptSK writes the plain session key into is read back
			// after this call, so the cipher is expected to leave the decrypted key there.
			cipher.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(666888), BindingFlags.InvokeMethod, null, cipher, new object[1] { encryptedKey });
			sessionKey = cipher.GetType().InvokeMember(ResourceStrings.StringTable.tBpGVyvFAV(133568), BindingFlags.GetProperty, null, cipher, null).ToString();
		}
		// Stays "" when the assembly has no type implementing the cipher interface.
		return sessionKey;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override StringBuilder EpClientJS()
	{
		StringBuilder script = new StringBuilder();
		return script;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override StringBuilder EpClientObj()
	{
		StringBuilder script = new StringBuilder();
		return script;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override StringBuilder EpClientJS4JS()
	{
		StringBuilder script = new StringBuilder();
		return script;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override string EpClientAxdName()
	{
		return "";
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override int CheckUserPin(string pin)
	{
		// Returns 2 for any pin, while CAInit, CertInit and GetCerType return 1.
		return 2;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override int GetCerType()
	{
		return 1;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public CertificateProvider3()
	{
		progIds = new string[2] { ResourceStrings.StringTable.tBpGVyvFAV(4496), ResourceStrings.StringTable.tBpGVyvFAV(1262976) };
	}
}

}
