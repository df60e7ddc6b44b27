/*
 * Wraps a COM certificate component, created from a class ID held in the string table, behind the
 * NorvoBex.CommonCA contract so callers can set up a certificate, read its fields, sign, verify
 * and wrap or unwrap session keys. CAInit has to run first because it creates the shared
 * certObject, and every later call reaches that object through late-bound InvokeMember using
 * method names and arguments taken from StringTable. DataVerifyOnServer is the one exception,
 * since it creates the object itself when it is missing. CertInit, SignData and GetEncryptSK share
 * a cached login flag and cached certificate data, and CAClose clears both along with the object.
 * Each method catches its own failures, logs the message and stack trace, and returns 0, an empty
 * string or a fixed string-table result instead of rethrowing.
 */
namespace CertificateBridge5
{
// 数字证书验证接口实现类
internal class CertificateSigner : NorvoBex.CommonCA
{
/// <summary>
/// GetProgID returns this array as is; the constructor fills it with two empty entries and nothing
/// else in the class writes it.
/// </summary>
private string[] progIds;
/// <summary>
/// COM object behind every reflective call. Before CAInit and after CAClose it is null, so a method
/// that uses it throws NullReferenceException inside its try and takes the logged failure path.
/// </summary>
private object certObject;
/// <summary>
/// Once this is true, CertInit and SignData skip the login call; only CAClose sets it back to
/// false.
/// </summary>
private bool isLoggedIn;
/// <summary>
/// Cached certificate data: when it is null or empty, CertInit and GetEncryptSK fetch it again, and
/// CAClose resets it to empty.
/// </summary>
private string certData;

[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public CertificateSigner()
{
progIds = new string[]{"", ""};
// Because it starts empty, the first CertInit or GetEncryptSK call fetches the certificate data.
certData = "";
}

// CA机构类型
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override int CAType()
{
// Fixed type code, returned unchanged whatever the state of the instance.
return 55;
}

// CA控件ProgID
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string[] GetProgID()
{
return progIds;
}

// CA初始化
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override int CAInit(int nCert)
{
// The CLSID string is parsed, resolved to a COM type and instantiated. A malformed GUID string, an
// unregistered class or a failing constructor all end in the catch.
try
{
// 初始化证书数据
System.Type objInterfaceType = System.Type.GetTypeFromCLSID(new System.Guid(
StringTable.StringTable.GetString2(178300)));
certObject = System.Activator.CreateInstance(objInterfaceType);
// 1 means success and 0 means failure, the same convention CertInit uses.
return 1;
}
catch (System.Exception exp)
{
// Log text is a string-table prefix, then the exception message, a newline, a second shared prefix
// and the stack trace; every catch block below builds it the same way.
ShowLog(
StringTable.StringTable.GetString2(1201098) + 
 exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1201132) + 
 exp.StackTrace);
return 0;
}

}

// CA关闭
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override void CAClose()
{
// Clearing the object, the flag and the data together makes the next CAInit and CertInit start
// fresh: a new login and a new data fetch.
certObject = null;
isLoggedIn = false;
certData = "";
}

// 证书初始化
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override int CertInit(
int nCert, string text, 
string password)
{
try
{
// First call on the COM object. Its result is converted to a string and dropped, so only an
// exception from it matters, and that exception returns 0 before any login is tried.
certObject.GetType().InvokeMember(
StringTable.StringTable.GetString2(178432), System.Reflection.BindingFlags.InvokeMethod, null, 
certObject, new object[]{StringTable.StringTable.GetString2(178462)}).ToString();
// Login runs only while the flag is false. A false result leaves the flag unset, so the next
// CertInit or SignData tries again.
if (!isLoggedIn)
{
isLoggedIn = 
System.Convert.ToBoolean(certObject.GetType().InvokeMember(
StringTable.StringTable.GetString2(94136), System.Reflection.BindingFlags.InvokeMethod, null, 
certObject, new object[]{StringTable.StringTable.GetString2(1201162), "", ""}));
}
// Fetched only when nothing is cached. If the component returns null, ToString throws and CertInit
// returns 0.
if (string.IsNullOrEmpty(certData))
{
certData = certObject.GetType().InvokeMember(
StringTable.StringTable.GetString2(94190), System.Reflection.BindingFlags.InvokeMethod, null, 
certObject, new object[]{StringTable.StringTable.GetString2(1201162), "", ""}).ToString();
}
return 1;
}
catch (System.Exception exp)
{
ShowLog(
StringTable.StringTable.GetString2(1201194) + 
 exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1201132) + 
 exp.StackTrace);
return 0;
}

}

// 取得证书编号
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string GetCertSN()
{
try
{
// GetCertSN and the getters below call the same certificate-info method and differ only in the
// string-table selector passed as its single argument.
return certObject.GetType().InvokeMember(
StringTable.StringTable.GetString2(94270), System.Reflection.BindingFlags.InvokeMethod, null, 
certObject, new object[]{StringTable.StringTable.GetString2(81956)}).ToString();
}
catch (System.Exception exp)
{
ShowLog(
StringTable.StringTable.GetString2(1201228) + 
 exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1201132) + 
 exp.StackTrace);
// An empty string is the failure value for the string getters here, so callers cannot tell a
// failure from an empty field.
return "";
}

}

// 取得证书单位名称
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string GetCertUnitName()
{
try
{
// The component returns an '@'-separated string, and its prefix decides which segment holds the
// unit name.
object certValue = certObject.GetType().InvokeMember(
StringTable.StringTable.GetString2(94270), System.Reflection.BindingFlags.InvokeMethod, null, 
certObject, new object[]{StringTable.StringTable.GetString2(94336)});
// When the value starts with the string-table prefix, the third segment is returned; otherwise the
// second. For a value X@Y@Z that gives Z and Y respectively. Too few segments raise
// IndexOutOfRangeException, which the catch turns into an empty string.
if (certValue.ToString().StartsWith(StringTable.StringTable.GetString2(1176440)))
{
return 
certValue.ToString().Split(new char[]{'@'})[2];
}
return certValue.ToString().Split(new char[]{'@'})[1];
}
catch (System.Exception exp)
{
ShowLog(
StringTable.StringTable.GetString2(1201266) + 
 exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1201132) + 
 exp.StackTrace);
return "";
}

}

// 取得证书有效期
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string GetCertValidDate()
{
try
{
// The component's text is returned without parsing, so the date format is whatever the component
// produces.
return certObject.GetType().InvokeMember(
StringTable.StringTable.GetString2(94270), System.Reflection.BindingFlags.InvokeMethod, null, 
certObject, new object[]{StringTable.StringTable.GetString2(169374)}).ToString();
}
catch (System.Exception exp)
{
ShowLog(
StringTable.StringTable.GetString2(1201306) + 
 exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1201132) + 
 exp.StackTrace);
return "";
}

}

// DN值内容
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string GetCertDN(string key)
{
try
{
// A fixed selector is passed to the shared info method, and the text comes back exactly as the
// component produced it.
return certObject.GetType().InvokeMember(
StringTable.StringTable.GetString2(94270), System.Reflection.BindingFlags.InvokeMethod, null, 
certObject, new object[]{StringTable.StringTable.GetString2(94454)}).ToString();
}
catch (System.Exception exp)
{
ShowLog(
StringTable.StringTable.GetString2(1201348) + 
 exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1201132) + 
 exp.StackTrace);
return "";
}

}

// Context值内容
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string GetCertConext()
{
try
{
// GetCertEncrypt passes this same selector to a different component method.
return certObject.GetType().InvokeMember(
StringTable.StringTable.GetString2(94270), System.Reflection.BindingFlags.InvokeMethod, null, 
certObject, new object[]{StringTable.StringTable.GetString2(94510)}).ToString();
}
catch (System.Exception exp)
{
ShowLog(
StringTable.StringTable.GetString2(1201390) + 
 exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1201132) + 
 exp.StackTrace);
return "";
}

}

// 签名数据
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string SignData(
string text, short nHashFlag)
{
try
{
// SignData logs in itself when CertInit has not, but passes three empty arguments instead of the
// selector CertInit uses.
if (!isLoggedIn)
{
isLoggedIn = 
System.Convert.ToBoolean(certObject.GetType().InvokeMember(
StringTable.StringTable.GetString2(94136), System.Reflection.BindingFlags.InvokeMethod, null, 
certObject, new object[]{"", "", ""}));
}
// The text is signed with a fixed string-table option and false as the third argument, and the
// string form of the result is returned as the signature.
return certObject.GetType().InvokeMember(
StringTable.StringTable.GetString2(94574), System.Reflection.BindingFlags.InvokeMethod, null, 
certObject, new object[]{text, StringTable.StringTable.GetString2(94602), false}).ToString();
}
catch (System.Exception exp)
{
// On failure, the text being signed is appended to the log after the stack trace.
ShowLog(
StringTable.StringTable.GetString2(1201434) + 
 exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1201132) + 
 exp.StackTrace + StringTable.StringTable.GetString2(94638) + text);
return "";
}

}

// 验证签名
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string DataVerify(
string text, string strSignData, string encodeCert, 
short nHashFlag, string pubKey, short nCertType, short nCertLevel)
{
try
{
// The encoded certificate, a fixed string-table argument and the text are passed to the
// verification call. Its boolean result picks one of two string-table values, and any exception
// returns the same value as a false result.
if (System.Convert.ToBoolean(certObject.GetType().InvokeMember(
StringTable.StringTable.GetString2(169562), System.Reflection.BindingFlags.InvokeMethod, null, 
certObject, new object[]{encodeCert, StringTable.StringTable.GetString2(169840), text})))
{
return StringTable.StringTable.GetString2(11324);
}
return StringTable.StringTable.GetString2(69826);
}
catch (System.Exception exp)
{
// The log adds the text, the signature and the encoded certificate, each after its own
// string-table label.
ShowLog(
StringTable.StringTable.GetString2(1201462) + 
 exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1201132) + 
 exp.StackTrace + StringTable.StringTable.GetString2(94760) + 
 text + StringTable.StringTable.GetString2(94774) + strSignData + 
 StringTable.StringTable.GetString2(94796) + encodeCert);
return StringTable.StringTable.GetString2(69826);
}

}

// 服务器端验证签名
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string DataVerifyOnServer(
string text, string strSignData, string encodeCert)
{
try
{
// Creates the COM object on demand with the same CLSID as CAInit, so verification here works
// without a prior CAInit. The object stays in the field for later calls.
if (certObject == null)
{
System.Type objInterfaceType = System.Type.GetTypeFromCLSID(new System.Guid(
StringTable.StringTable.GetString2(178300)));
certObject = System.Activator.CreateInstance(objInterfaceType);
}
// Same verification call and arguments as DataVerify; its boolean picks one of the two
// string-table results, and an exception returns the one also used for a false result.
if (System.Convert.ToBoolean(certObject.GetType().InvokeMember(
StringTable.StringTable.GetString2(169562), System.Reflection.BindingFlags.InvokeMethod, null, 
certObject, new object[]{encodeCert, StringTable.StringTable.GetString2(169840), text})))
{
return StringTable.StringTable.GetString2(69826);
}
return StringTable.StringTable.GetString2(11324);
}
catch (System.Exception exp)
{
// This catch logs through WriteLog at error level; every other catch here uses ShowLog.
WriteLog(
NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1201490) + 
 exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1201132) + 
 exp.StackTrace);
return StringTable.StringTable.GetString2(11324);
}

}

// 取得加密证书
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string GetCertEncrypt()
{
try
{
// Calls a different component method with the selector that GetCertConext also uses.
return certObject.GetType().InvokeMember(
StringTable.StringTable.GetString2(94850), System.Reflection.BindingFlags.InvokeMethod, null, 
certObject, new object[]{StringTable.StringTable.GetString2(94510)}).ToString();
}
catch (System.Exception exp)
{
ShowLog(
StringTable.StringTable.GetString2(1201524) + 
 exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1201132) + 
 exp.StackTrace);
return "";
}

}

// 加密SessionKey
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string GetEncryptSK(
string symmetricKey, 
string encodePublicKey)
{
string strEncSk;
// If the argument names an existing file, the certificate read from that file is used. Otherwise
// the argument is ignored and a two-argument component method wraps the key.
if (System.IO.File.Exists(encodePublicKey))
{
ShowLog(StringTable.StringTable.GetString2(415796));
// Each Replace removes every occurrence of a string-table substring. The read sits outside the
// try, so an I/O failure here reaches the caller instead of returning an empty string.
string base64DerCert = System.IO.File.ReadAllText(encodePublicKey).Replace(StringTable.StringTable.GetString2(82702), "").Replace(
StringTable.StringTable.GetString2(82760), "");
base64DerCert = base64DerCert.Replace(StringTable.StringTable.GetString2(80340), "");
base64DerCert = base64DerCert.Replace(StringTable.StringTable.GetString2(80346), "");
try
{
// Both branches first fetch the certificate data when none is cached, passing empty arguments. If
// that fetch fails, wrapping is skipped and the result is empty.
if (string.IsNullOrEmpty(certData))
{
certData = certObject.GetType().InvokeMember(
StringTable.StringTable.GetString2(94190), System.Reflection.BindingFlags.InvokeMethod, null, 
certObject, new object[]{"", "", ""}).ToString();
}
// Wraps symmetricKey with the cleaned file text, the fixed argument that verification and
// decryption also use, and a final option string.
strEncSk = certObject.GetType().InvokeMember(
StringTable.StringTable.GetString2(169776), System.Reflection.BindingFlags.InvokeMethod, null, 
certObject, new object[]{base64DerCert, StringTable.StringTable.GetString2(169840), symmetricKey, StringTable.StringTable.GetString2(95072)}).ToString();
}
catch (System.Exception exp)
{
ShowLog(
StringTable.StringTable.GetString2(1201568) + 
 exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1201132) + 
 exp.StackTrace);
strEncSk = "";
}

}
else
{
ShowLog(StringTable.StringTable.GetString2(415860));
try
{
if (string.IsNullOrEmpty(certData))
{
certData = certObject.GetType().InvokeMember(
StringTable.StringTable.GetString2(94190), System.Reflection.BindingFlags.InvokeMethod, null, 
certObject, new object[]{"", "", ""}).ToString();
}
// Two-argument wrapping, given only the key and the same option string as the file branch.
strEncSk = certObject.GetType().InvokeMember(
StringTable.StringTable.GetString2(95022), System.Reflection.BindingFlags.InvokeMethod, null, 
certObject, new object[]{symmetricKey, StringTable.StringTable.GetString2(95072)}).ToString();
}
catch (System.Exception exp)
{
ShowLog(
StringTable.StringTable.GetString2(1201604) + 
 exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1201132) + 
 exp.StackTrace);
strEncSk = "";
}

}
// Either branch returns an empty string on failure.
return strEncSk;
}

// 解密SessionKey
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string GetDecryptSK(string encryptedSessionKey)
{
try
{
// Decryption takes the same fixed second argument as verification and the file-based wrapping. The
// string form of the result is returned, or an empty string on failure.
return certObject.GetType().InvokeMember(
StringTable.StringTable.GetString2(95170), System.Reflection.BindingFlags.InvokeMethod, null, 
certObject, new object[]{encryptedSessionKey, StringTable.StringTable.GetString2(169840)}).ToString();
}
catch (System.Exception exp)
{
ShowLog(
StringTable.StringTable.GetString2(1201640) + 
 exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1201132) + 
 exp.StackTrace);
return "";
}

}

// 返回前端用于连接证书客户端软件的js代码
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override System.Text.StringBuilder EpClientJS()
{
System.Text.StringBuilder sbJS = new System.Text.StringBuilder();
// UseCustomLayOut, inherited from the base class, chooses between two script sequences that share
// their first five entries and several later ones. AppendLine adds each entry on its own line in
// the order written.
if (UseCustomLayOut)
{
sbJS.AppendLine(StringTable.StringTable.GetString2(169996));
sbJS.AppendLine(StringTable.StringTable.GetString2(170066));
sbJS.AppendLine(StringTable.StringTable.GetString2(170316));
sbJS.AppendLine(StringTable.StringTable.GetString2(1201672));
sbJS.AppendLine(StringTable.StringTable.GetString2(1202052));
sbJS.AppendLine(StringTable.StringTable.GetString2(416668));
sbJS.AppendLine(StringTable.StringTable.GetString2(1202432));
sbJS.AppendLine(StringTable.StringTable.GetString2(417358));
sbJS.AppendLine(StringTable.StringTable.GetString2(417658));
sbJS.AppendLine(StringTable.StringTable.GetString2(160936));
sbJS.AppendLine(StringTable.StringTable.GetString2(172144));
sbJS.AppendLine(StringTable.StringTable.GetString2(278156));
sbJS.AppendLine(StringTable.StringTable.GetString2(417988));
sbJS.AppendLine(StringTable.StringTable.GetString2(99328));
sbJS.AppendLine(StringTable.StringTable.GetString2(418298));
sbJS.AppendLine(StringTable.StringTable.GetString2(418646));
sbJS.AppendLine(StringTable.StringTable.GetString2(101508));
sbJS.AppendLine(StringTable.StringTable.GetString2(1202928));
sbJS.AppendLine(StringTable.StringTable.GetString2(102236));
sbJS.AppendLine(StringTable.StringTable.GetString2(102530));
sbJS.AppendLine(StringTable.StringTable.GetString2(1203414));
}
else
{
// Ends with the same two entries as the custom-layout branch, in reverse order.
sbJS.AppendLine(StringTable.StringTable.GetString2(169996));
sbJS.AppendLine(StringTable.StringTable.GetString2(170066));
sbJS.AppendLine(StringTable.StringTable.GetString2(170316));
sbJS.AppendLine(StringTable.StringTable.GetString2(1201672));
sbJS.AppendLine(StringTable.StringTable.GetString2(1202052));
sbJS.AppendLine(StringTable.StringTable.GetString2(347686));
sbJS.AppendLine(StringTable.StringTable.GetString2(1203750));
sbJS.AppendLine(StringTable.StringTable.GetString2(419396));
sbJS.AppendLine(StringTable.StringTable.GetString2(419796));
sbJS.AppendLine(StringTable.StringTable.GetString2(420226));
sbJS.AppendLine(StringTable.StringTable.GetString2(1088478));
sbJS.AppendLine(StringTable.StringTable.GetString2(420868));
sbJS.AppendLine(StringTable.StringTable.GetString2(421200));
sbJS.AppendLine(StringTable.StringTable.GetString2(99328));
sbJS.AppendLine(StringTable.StringTable.GetString2(421596));
sbJS.AppendLine(StringTable.StringTable.GetString2(418646));
sbJS.AppendLine(StringTable.StringTable.GetString2(101508));
sbJS.AppendLine(StringTable.StringTable.GetString2(1202928));
sbJS.AppendLine(StringTable.StringTable.GetString2(102236));
sbJS.AppendLine(StringTable.StringTable.GetString2(1203414));
sbJS.AppendLine(StringTable.StringTable.GetString2(102530));
}
return sbJS;
}

// 返回前端用于连接证书客户端软件的ActiveX控件对象
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override System.Text.StringBuilder EpClientObj()
{
System.Text.StringBuilder sbJS = new System.Text.StringBuilder();
// Three fixed lines form the control markup, and each call returns a new builder.
sbJS.AppendLine(StringTable.StringTable.GetString2(422094));
sbJS.AppendLine(StringTable.StringTable.GetString2(104264));
sbJS.AppendLine(StringTable.StringTable.GetString2(104472));
return sbJS;
}

// 返回前端用于获取证书序列号的ActiveX控件名
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string EpClientAxdName()
{
// No control name is supplied, and EpClientJS4JS likewise returns an empty builder.
return "";
}

// 返回前端用于以JS方式对接证书客户端软件的js代码
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override System.Text.StringBuilder EpClientJS4JS()
{
return new System.Text.StringBuilder();
}

// 证书类型
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string ZhengShuType()
{
// Fixed string-table value, independent of any certificate state.
return StringTable.StringTable.GetString2(69820);
}

// 证书介质口令（PIN码）检测
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override int CheckUserPin(string pin)
{
try
{
// The ActiveX wrapper is placed on a new form between BeginInit and EndInit so it is set up before
// its method is called.
AxIWEBOALib.AxDocEdit objWebOA = new AxIWEBOALib.AxDocEdit();
System.Windows.Forms.Form objForm; // 子窗口
objForm = new System.Windows.Forms.Form();
((System.ComponentModel.ISupportInitialize) (objWebOA)).BeginInit();
objForm.Controls.Add(objWebOA);
((System.ComponentModel.ISupportInitialize) (objWebOA)).EndInit();
// The control's integer result is returned as is, with 19 and the string-table argument passed
// unchanged; any exception gives 0.
return objWebOA.CheckUserPin(
19, pin, StringTable.StringTable.GetString2(178462));
}
catch (System.Exception exp)
{
ShowLog(
StringTable.StringTable.GetString2(1204346) + 
 exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1201132) + 
 exp.StackTrace); return 0;
}

}

// 获取设备序列号
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override string GetDeviceNum()
{
// Declared before the try so the finally block can dispose the control whether the lookup
// succeeded or threw.
AxiSignaturePortalLib.AxiSignaturePortal spcs = null;
try
{
spcs = new AxiSignaturePortalLib.AxiSignaturePortal();
System.Windows.Forms.Form objForm; // 子窗口
objForm = new System.Windows.Forms.Form();
((System.ComponentModel.ISupportInitialize) (spcs)).BeginInit();
objForm.Controls.Add(spcs);
((System.ComponentModel.ISupportInitialize) (spcs)).EndInit();
// Turns off the control's own messages before the key serial number is read.
spcs.WebShowInternalMsg(false);
string deviceNumString = spcs.WebGetKeySn();
// A null or empty serial number both come back as an empty string.
if (!string.IsNullOrEmpty(deviceNumString))
{
return deviceNumString;
}
return "";
}
catch (System.Exception exp)
{
ShowLog(
StringTable.StringTable.GetString2(1204382) + 
 exp.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(1201132) + 
 exp.StackTrace); return "";
}
finally
{
if (spcs != null)
{
spcs.Dispose();
}
}

}

// 根据输出的证书类型，返回正确的值
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override int GetCerType()
{
// Always 1, whatever certificate is loaded.
return 1;
}

// 获取印章信息
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override System.Collections.Generic.Dictionary<string,string> T_SignInfo()
{
// The dictionary holds three fixed pairs taken from the string table. Assigning through the
// indexer means a repeated key would overwrite its value rather than throw.
System.Collections.Generic.Dictionary<string,
string> 返回值 = new System.Collections.Generic.Dictionary<string,
string>(); // 返回值
返回值[
StringTable.StringTable.GetString2(122908)] = 
StringTable.StringTable.GetString2(122920);
返回值[
StringTable.StringTable.GetString2(122932)] = 
StringTable.StringTable.GetString2(1204424);
返回值[
StringTable.StringTable.GetString2(125756)] = 
StringTable.StringTable.GetString2(1206316);
return 返回值; // 返回值
}
}

}
