/*
 * Wraps a vendor PKI library behind the CommonCA base so the rest of the program can sign, verify,
 * encrypt and decrypt without knowing the library. CAInit creates two COM objects by class ID.
 * CertInit then uses pkiUtil to look up a signing and an encryption certificate and keeps them in
 * fields. The certificate getters, SignData and GetEncryptSK read those fields through reflective
 * InvokeMember calls, so CAInit must run before CertInit, and CertInit before them. CheckUserPin
 * and GetDeviceNum use the typed NetcaPkiLib and NETCA APIs instead, and several members only
 * return fixed script or markup text for a client page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using NewNETCA = NETCA;

namespace CertificateBridge32
{
		/// <summary>
		/// Provider that reaches the vendor PKI library through late-bound COM calls on pkiUtil and
		/// pkiHelper and through typed NetcaPkiLib calls. Most members catch every exception, log
		/// it and return "" or a status code, so callers must treat an empty string as failure.
		/// </summary>
		internal class NetcaCertProvider : NorvoBex.CommonCA
		{
				/// <summary>
				/// Late-bound utility object that nearly every member calls through. It is set by
				/// CAInit, or on demand by DataVerifyOnServer, and cleared by CAClose. While it is
				/// null, each call on it throws NullReferenceException inside the caller's try
				/// block, which returns "" or its failure status.
				/// </summary>
				private object pkiUtil;
				/// <summary>
				/// Created right after pkiUtil in CAInit. If creating it throws, pkiUtil stays
				/// assigned even though CAInit returns 0.
				/// </summary>
				private object pkiHelper;
				/// <summary>
				/// Filter passed with selector 2 to the certificate lookup in CertInit. The
				/// constructor sets it, and nothing else changes it.
				/// </summary>
				private string signCertFilter;
				/// <summary>
				/// Filter passed with selector 1 to the second lookup in CertInit, whose result
				/// becomes encryptCert.
				/// </summary>
				private string encryptCertFilter;
				/// <summary>
				/// Holds either a certificate object from CertInit or the empty string. When it
				/// holds the string, every reflective call on it throws and the getters fall into
				/// their catch blocks and return "".
				/// </summary>
				private object signCert;
				/// <summary>
				/// Same states as signCert: a looked-up certificate object or "". GetCertEncrypt
				/// reads it, and so does GetEncryptSK when no certificate file path exists.
				/// </summary>
				private object encryptCert;
				/// <summary>
				/// Two empty strings set by the constructor. GetProgID hands out this same array
				/// instance, so a caller that changes an element changes what later callers see.
				/// </summary>
				private string[] progIds;
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override int CAType()
				{
						// Constant that does not depend on CAInit or CertInit having run.
						return 245;
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override string[] GetProgID()
				{
						return progIds;
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override int CAInit(int d)
				{
						try {
								// new Guid throws FormatException for text that is not a GUID. For
								// a class ID that is not registered, GetTypeFromCLSID still
								// returns a type and CreateInstance throws, so both failures end
								// in the catch and return 0.
								System.Type utilType = System.Type.GetTypeFromCLSID(new System.Guid(StringTable.StringTable.GetString2(590946)));
								pkiUtil = System.Activator.CreateInstance(utilType);
								System.Type helperType = System.Type.GetTypeFromCLSID(new System.Guid(StringTable.StringTable.GetString2(2624802)));
								pkiHelper = System.Activator.CreateInstance(helperType);
								// Returns 1 for success and 0 for failure, the same convention
								// CertInit uses.
								return 1;
						} catch (System.Exception ex) {
								// Each catch in this class logs the message, a newline, the same
								// shared stack-trace label and then the stack trace.
								ShowLog(StringTable.StringTable.GetString2(2624878) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2624914) + ex.StackTrace);
								return 0;
						}
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override void CAClose()
				{
						// Only the two references are dropped. signCert and encryptCert keep their
						// objects, so getters that call the certificates directly still answer
						// after close. Anything that goes through pkiUtil fails until CAInit runs
						// again.
						pkiUtil = null;
						pkiHelper = null;
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override int CertInit(int option, string param1, string param2)
				{
						try {
								// If creating this object or the device set throws, the method
								// returns 0 before the reset below. The fields then keep the
								// certificates from the previous successful CertInit.
								NetcaPkiLib.Utilities utilities = new NetcaPkiLib.UtilitiesClass();
								NetcaPkiLib.DeviceSet deviceSet = ((NetcaPkiLib.IUtilities)utilities).CreateDeviceSetObject();
								// Device monitoring is best effort. A failure here is swallowed so
								// that the certificate lookup still runs.
								try {
										((NetcaPkiLib.IUtilities)utilities).MonitorDevice(3);
								} catch (System.Exception) {
								}
								// Both fields are reset before the lookups. If a lookup throws,
								// the fields then hold "" rather than the previous key's
								// certificates, and the getters report failure instead of
								// returning stale data.
								signCert = "";
								encryptCert = "";
								// If this lookup succeeds and the next one throws, signCert holds
								// the new certificate, encryptCert stays "" and the method returns
								// 0. Signing then still works, but encryption through encryptCert
								// does not.
								signCert = pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(9562), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[2]{ 2, signCertFilter });
								// Same member as the line above, with selector 1 and the
								// encryption filter instead of 2 and the signing filter.
								encryptCert = pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(9562), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[2]{ 1, encryptCertFilter });
								// Success only means both calls returned. The returned objects are
								// not checked. A null result makes the later getters throw
								// NullReferenceException and return "".
								return 1;
						} catch (System.Exception ex) {
								ShowLog(StringTable.StringTable.GetString2(2624946) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2624914) + ex.StackTrace);
								return 0;
						}
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override string GetCertSN()
				{
						try {
								// Reads a property of the signing certificate and returns its
								// ToString. If signCert is still "", the property lookup on
								// System.String throws and the method returns "".
								return signCert.GetType().InvokeMember(StringTable.StringTable.GetString2(81956), System.Reflection.BindingFlags.GetProperty, null, signCert, null).ToString();
						} catch (System.Exception ex) {
								ShowLog(StringTable.StringTable.GetString2(2624982) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2624914) + ex.StackTrace);
								return "";
						}
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override string GetCertUnitName()
				{
						try {
								// Same pattern as GetCertSN with a different property: the text is
								// returned as the library gives it, with no parsing.
								return signCert.GetType().InvokeMember(StringTable.StringTable.GetString2(94336), System.Reflection.BindingFlags.GetProperty, null, signCert, null).ToString();
						} catch (System.Exception ex) {
								ShowLog(StringTable.StringTable.GetString2(2625022) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2624914) + ex.StackTrace);
								return "";
						}
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override string GetCertValidDate()
				{
						try {
								// Expects a string of at least eight digits in year, month, day
								// order. A shorter value throws ArgumentOutOfRangeException in
								// Substring and the method returns "".
								object validTo = signCert.GetType().InvokeMember(StringTable.StringTable.GetString2(591178), System.Reflection.BindingFlags.InvokeMethod, null, signCert, new object[1]{ 31 });
								// Example: a value starting 20251231 becomes "2025", separator,
								// "12", separator, "31". The same separator string is used both
								// times.
								return validTo.ToString().Substring(0, 4) + StringTable.StringTable.GetString2(68788) + validTo.ToString().Substring(4, 2) + StringTable.StringTable.GetString2(68788) + validTo.ToString().Substring(6, 2);
						} catch (System.Exception ex) {
								// Logs only the error, not the raw date value. A bad format
								// therefore shows up as a Substring exception in the log.
								ShowLog(StringTable.StringTable.GetString2(2625064) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2624914) + ex.StackTrace);
								return "";
						}
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override string GetCertDN(string option)
				{
						try {
								// Returns the whole property text unchanged. No part of it is
								// picked out or reformatted here.
								return signCert.GetType().InvokeMember(StringTable.StringTable.GetString2(591246), System.Reflection.BindingFlags.GetProperty, null, signCert, null).ToString();
						} catch (System.Exception ex) {
								ShowLog(StringTable.StringTable.GetString2(2625108) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2624914) + ex.StackTrace);
								return "";
						}
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override string GetCertConext()
				{
						try {
								// Calls the certificate's member with argument 3 and returns its
								// text. GetCertEncrypt makes the same call on encryptCert, so both
								// certificates come out in the same form.
								return signCert.GetType().InvokeMember(StringTable.StringTable.GetString2(591300), System.Reflection.BindingFlags.InvokeMethod, null, signCert, new object[1]{ 3 }).ToString();
						} catch (System.Exception ex) {
								ShowLog(StringTable.StringTable.GetString2(2625152) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2624914) + ex.StackTrace);
								return "";
						}
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override string SignData(string data, short flag)
				{
						// Signs the UTF-8 bytes of data with the signing certificate and returns
						// the signature encoded with mode 0. On any failure it returns "" and logs
						// the input data.
						try {
								// A new signer object is created for every call, so no
								// configuration carries over from one signature to the next.
								object signer = pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(591356), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[0]{  });
								// Read before anything else is configured. With no certificate
								// loaded, this property read is the step that throws and sends the
								// method to its catch.
								string keyAlgorithm = signCert.GetType().InvokeMember(StringTable.StringTable.GetString2(591404), System.Reflection.BindingFlags.GetProperty, null, signCert, null).ToString();
								int algorithm = 0;
								// Algorithm 4 is used only when the key algorithm string equals
								// this value; every other key type, including an unreadable one,
								// gets 25.
								if (keyAlgorithm == StringTable.StringTable.GetString2(11324)) {
										algorithm = 4;
								} else {
										algorithm = 25;
								}
								// 65001 is the UTF-8 code page. DataVerify and DataVerifyOnServer
								// must convert the text the same way, or the signature will not
								// match.
								object dataBytes = pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(591300), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[2]{ data, 65001 });
								// Binds the signing certificate to the signer, with an empty
								// string and true as its other two arguments.
								signer.GetType().InvokeMember(StringTable.StringTable.GetString2(591444), System.Reflection.BindingFlags.InvokeMethod, null, signer, new object[3]{ signCert, "", true });
								// Sets a signer property to 0 before the algorithm is chosen on
								// the next line.
								signer.GetType().InvokeMember(StringTable.StringTable.GetString2(591484), System.Reflection.BindingFlags.SetProperty, null, signer, new object[1]{ 0 });
								// Passes the value picked above: 4 when the key algorithm string
								// matched, 25 otherwise.
								signer.GetType().InvokeMember(StringTable.StringTable.GetString2(591504), System.Reflection.BindingFlags.InvokeMethod, null, signer, new object[2]{ 1, algorithm });
								// Signs only after the certificate and algorithm have been
								// configured on the signer. Reordering these calls would sign with
								// the signer's defaults.
								object signature = signer.GetType().InvokeMember(StringTable.StringTable.GetString2(74092), System.Reflection.BindingFlags.InvokeMethod, null, signer, new object[2]{ dataBytes, 1 });
								// Encodes the signature with mode 0. DataVerify and
								// DataVerifyOnServer decode signedData with the same mode 0, so a
								// SignData result can be passed to them as is.
								return pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(591540), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[2]{ signature, 0 }).ToString();
						} catch (System.Exception ex) {
								// Appends the input data after a fixed label, so the full text
								// being signed ends up in the log on failure.
								ShowLog(StringTable.StringTable.GetString2(2625198) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2624914) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
								return "";
						}
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override string DataVerify(string data, string certificate, string signedData, short flag1, string extra, short flag2, short flag3)
				{
						try {
								// Converts the text with code page 65001, exactly as SignData did.
								// The same text then yields the same bytes on both sides.
								object dataBytes = pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(591300), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[2]{ data, 65001 });
								// Decodes the signature with mode 0, the encoding SignData
								// produces. Text in any other form throws and the method returns
								// its failure string.
								object signatureBytes = pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(591592), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[2]{ signedData, 0 });
								// Like SignData, this builds a fresh object for each call, here
								// used only to inspect and verify the signature.
								object verifier = pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(591356), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[0]{  });
								verifier.GetType().InvokeMember(StringTable.StringTable.GetString2(591620), System.Reflection.BindingFlags.InvokeMethod, null, verifier, new object[1]{ false });
								// The detection result is compared as text with a fixed string.
								// Any other answer, including an unexpected one, takes the
								// attached-signature branch.
								string signType = verifier.GetType().InvokeMember(StringTable.StringTable.GetString2(591658), System.Reflection.BindingFlags.InvokeMethod, null, verifier, new object[1]{ signatureBytes }).ToString();
								// Starts as false, but both branches overwrite it before the check
								// below.
								object verifyResult = false;
								// Detached and attached signatures take different paths. A
								// detached one is verified against dataBytes directly, while for
								// an attached one the embedded content is extracted and compared
								// with dataBytes.
								if (signType == StringTable.StringTable.GetString2(591690)) {
										verifyResult = verifier.GetType().InvokeMember(StringTable.StringTable.GetString2(591702), System.Reflection.BindingFlags.InvokeMethod, null, verifier, new object[3]{ dataBytes, signatureBytes, false });
								} else {
										object signedContent = verifier.GetType().InvokeMember(StringTable.StringTable.GetString2(386332), System.Reflection.BindingFlags.InvokeMethod, null, verifier, new object[2]{ signatureBytes, false });
										verifyResult = pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(591734), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[2]{ dataBytes, signedContent });
								}
								// The type test above and this result test compare against the
								// same fixed string, so the library's answer is judged only by its
								// text form.
								if (verifyResult.ToString().Equals(StringTable.StringTable.GetString2(591690))) {
										// DataVerify returns this string on a match and 69826
										// otherwise. DataVerifyOnServer maps a match to 69826 and
										// failure to 11324, so callers must read the two methods'
										// results differently.
										return StringTable.StringTable.GetString2(11324);
								}
								return StringTable.StringTable.GetString2(69826);
						} catch (System.Exception ex) {
								// Logs data, certificate and signedData after fixed labels, then
								// returns the same string as a failed match. An error and a bad
								// signature therefore look alike to the caller.
								ShowLog(StringTable.StringTable.GetString2(2625228) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2624914) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + certificate + StringTable.StringTable.GetString2(94796) + signedData);
								return StringTable.StringTable.GetString2(69826);
						}
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override string DataVerifyOnServer(string data, string certificate, string signedData)
				{
						try {
								// May be called without CAInit, so the utility object is created
								// on demand. The signing key and pkiHelper are not needed here.
								if (pkiUtil == null) {
										// Same class ID as CAInit. The object is kept in the
										// field, so later calls and other members reuse it until
										// CAClose clears it.
										System.Type utilType = System.Type.GetTypeFromCLSID(new System.Guid(StringTable.StringTable.GetString2(590946)));
										pkiUtil = System.Activator.CreateInstance(utilType);
								}
								// Repeats DataVerify's conversion, decoding, type detection and
								// branch choice step by step. A change there has to be copied
								// here, or the two verifiers will disagree on the same input.
								object dataBytes = pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(591300), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[2]{ data, 65001 });
								object signatureBytes = pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(591592), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[2]{ signedData, 0 });
								object verifier = pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(591356), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[0]{  });
								verifier.GetType().InvokeMember(StringTable.StringTable.GetString2(591620), System.Reflection.BindingFlags.InvokeMethod, null, verifier, new object[1]{ false });
								string signType = verifier.GetType().InvokeMember(StringTable.StringTable.GetString2(591658), System.Reflection.BindingFlags.InvokeMethod, null, verifier, new object[1]{ signatureBytes }).ToString();
								object verifyResult = false;
								if (signType == StringTable.StringTable.GetString2(591690)) {
										verifyResult = verifier.GetType().InvokeMember(StringTable.StringTable.GetString2(591702), System.Reflection.BindingFlags.InvokeMethod, null, verifier, new object[3]{ dataBytes, signatureBytes, false });
								} else {
										object signedContent = verifier.GetType().InvokeMember(StringTable.StringTable.GetString2(386332), System.Reflection.BindingFlags.InvokeMethod, null, verifier, new object[2]{ signatureBytes, false });
										verifyResult = pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(591734), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[2]{ dataBytes, signedContent });
								}
								// Compared with DataVerify, the mapping is reversed: a match
								// returns 69826 and a mismatch returns 11324.
								if (verifyResult.ToString().Equals(StringTable.StringTable.GetString2(591690))) {
										return StringTable.StringTable.GetString2(69826);
								} else {
										return StringTable.StringTable.GetString2(11324);
								}
						} catch (System.Exception ex) {
								// Unlike DataVerify, this logs through WriteLog at Error level and
								// leaves the inputs out of the message.
								WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2625258) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2624914) + ex.StackTrace);
								// An error returns the same string as a mismatch, so errors and
								// bad signatures look alike to the caller.
								return StringTable.StringTable.GetString2(11324);
						}
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override string GetCertEncrypt()
				{
						try {
								// Same call as GetCertConext, made on the encryption certificate.
								// If CertInit has not succeeded, the method returns "".
								return encryptCert.GetType().InvokeMember(StringTable.StringTable.GetString2(591300), System.Reflection.BindingFlags.InvokeMethod, null, encryptCert, new object[1]{ 3 }).ToString();
						} catch (System.Exception ex) {
								ShowLog(StringTable.StringTable.GetString2(2625294) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2624914) + ex.StackTrace);
								return "";
						}
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override string GetEncryptSK(string sessionKey, string certPath)
				{
						// File.Exists returns false for a null or empty path, so those inputs take
						// the encryptCert branch instead of throwing.
						string certText;
						// If certPath names an existing file, its text is used as the recipient
						// certificate. Otherwise the encryptCert loaded by CertInit is used, and
						// if CertInit has not succeeded that is "", so the call fails.
						if (File.Exists(certPath)) {
								// Logs which branch is taken. The file read and the text cleanup
								// that follow run outside the try block, so an I/O error there
								// reaches the caller instead of returning "".
								ShowLog(StringTable.StringTable.GetString2(2625340));
								// Four fixed substrings are removed from the file text before
								// import, leaving only what the import call accepts.
								certText = System.IO.File.ReadAllText(certPath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
								certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
								certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
								try {
										// Creates an empty certificate object from pkiUtil and
										// loads the cleaned file text into it on the next line.
										object cert = pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(592004), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[0]{  });
										cert.GetType().InvokeMember(StringTable.StringTable.GetString2(592054), System.Reflection.BindingFlags.InvokeMethod, null, cert, new object[1]{ certText });
										// The session key is converted as UTF-8 text. GetDecryptSK
										// passes its result with the same code page 65001, so the
										// key survives the round trip.
										object keyBytes = pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(591300), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[2]{ sessionKey, 65001 });
										object envelope = pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(592070), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[2]{ cert, keyBytes });
										// Encodes the envelope with mode 1. GetDecryptSK decodes
										// its input with mode 1, so the value returned here is the
										// value it expects.
										return pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(591540), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[2]{ envelope, 1 }).ToString();
								} catch (System.Exception ex) {
										ShowLog(StringTable.StringTable.GetString2(2625376) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2624914) + ex.StackTrace);
										return "";
								}
						} else {
								ShowLog(StringTable.StringTable.GetString2(2625414));
								try {
										// Same steps as the file branch, but the envelope is built
										// for the encryptCert found by CertInit instead of an
										// imported certificate.
										object keyBytes2 = pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(591300), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[2]{ sessionKey, 65001 });
										object envelope2 = pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(592070), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[2]{ encryptCert, keyBytes2 });
										return pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(591540), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[2]{ envelope2, 1 }).ToString();
								} catch (System.Exception ex2) {
										ShowLog(StringTable.StringTable.GetString2(2625450) + ex2.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2624914) + ex2.StackTrace);
										return "";
								}
						}
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override string GetDecryptSK(string encryptedKey)
				{
						try {
								// Decodes with mode 1, matching the encoding GetEncryptSK applies
								// to the envelope it returns.
								object envelope = pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(591592), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[2]{ encryptedKey, 1 });
								object cert = pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(592004), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[0]{  });
								string firstArg = StringTable.StringTable.GetString2(592208);
								string secondArg = StringTable.StringTable.GetString2(592358);
								// The decryption certificate is chosen from the two fixed lookup
								// strings, not from encryptCert. It must be registered on pkiUtil
								// before the decrypt call that follows.
								cert.GetType().InvokeMember(StringTable.StringTable.GetString2(484292), System.Reflection.BindingFlags.InvokeMethod, null, cert, new object[2]{ firstArg, secondArg });
								pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(592438), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[1]{ cert });
								object decrypted = pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(592496), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[1]{ envelope });
								// Passes the decrypted result with code page 65001, the one
								// GetEncryptSK used for the session key, and returns its text
								// form.
								return pkiUtil.GetType().InvokeMember(StringTable.StringTable.GetString2(592054), System.Reflection.BindingFlags.InvokeMethod, null, pkiUtil, new object[2]{ decrypted, 65001 }).ToString();
						} catch (System.Exception ex) {
								ShowLog(StringTable.StringTable.GetString2(2625488) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2624914) + ex.StackTrace);
								return "";
						}
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override System.Text.StringBuilder EpClientJS()
				{
						// Builds the script text from nineteen fixed StringTable entries in a set
						// order. Each AppendLine adds Environment.NewLine, so the output has one
						// entry per line.
						System.Text.StringBuilder builder = new System.Text.StringBuilder();
						builder.AppendLine(StringTable.StringTable.GetString2(592568));
						builder.AppendLine(StringTable.StringTable.GetString2(2625522));
						builder.AppendLine(StringTable.StringTable.GetString2(593280));
						builder.AppendLine(StringTable.StringTable.GetString2(593594));
						builder.AppendLine(StringTable.StringTable.GetString2(594080));
						builder.AppendLine(StringTable.StringTable.GetString2(594546));
						builder.AppendLine(StringTable.StringTable.GetString2(595022));
						builder.AppendLine(StringTable.StringTable.GetString2(595482));
						builder.AppendLine(StringTable.StringTable.GetString2(596300));
						builder.AppendLine(StringTable.StringTable.GetString2(596944));
						builder.AppendLine(StringTable.StringTable.GetString2(597310));
						builder.AppendLine(StringTable.StringTable.GetString2(329266));
						builder.AppendLine(StringTable.StringTable.GetString2(598130));
						builder.AppendLine(StringTable.StringTable.GetString2(599600));
						builder.AppendLine(StringTable.StringTable.GetString2(600800));
						builder.AppendLine(StringTable.StringTable.GetString2(601528));
						builder.AppendLine(StringTable.StringTable.GetString2(102530));
						builder.AppendLine(StringTable.StringTable.GetString2(602800));
						builder.AppendLine(StringTable.StringTable.GetString2(603188));
						return builder;
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override System.Text.StringBuilder EpClientJS4JS()
				{
						System.Text.StringBuilder builder = new System.Text.StringBuilder();
						// Relies on HttpContext.Current and has no try block, so calling it
						// outside a web request throws to the caller.
						string scriptPath = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912);
						// Puts the application path plus a fixed suffix between two fixed pieces
						// of text. For an application at the site root, ApplicationPath is "/", so
						// the result begins with "/" followed by the suffix.
						builder.AppendLine(StringTable.StringTable.GetString2(188918) + scriptPath + StringTable.StringTable.GetString2(603810));
						return builder;
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override System.Text.StringBuilder EpClientObj()
				{
						System.Text.StringBuilder builder = new System.Text.StringBuilder();
						// Three fixed lines with no input or state, so every call returns the same
						// text.
						builder.AppendLine(StringTable.StringTable.GetString2(603892));
						builder.AppendLine(StringTable.StringTable.GetString2(104264));
						builder.AppendLine(StringTable.StringTable.GetString2(104472));
						return builder;
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override string EpClientAxdName()
				{
						// Always the empty string for this provider.
						return "";
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override string ZhengShuType()
				{
						// Constant string from StringTable, independent of any loaded certificate.
						return StringTable.StringTable.GetString2(69820);
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override int CheckUserPin(string pin)
				{
						// Both objects are created outside the try, so a failure to create them
						// reaches the caller instead of returning 2.
						NetcaPkiLib.Utilities utilities = new NetcaPkiLib.UtilitiesClass();
						NetcaPkiLib.DeviceSet deviceSet = ((NetcaPkiLib.IUtilities)utilities).CreateDeviceSetObject();
						try {
								try {
										((NetcaPkiLib.IUtilities)utilities).MonitorDevice(3);
								} catch (System.Exception) {
								}
								((NetcaPkiLib.IDeviceSet)deviceSet).GetAllDevice(-1, 0);
								// An empty device set is turned into an exception so that it
								// reports 2 through the same path as other errors, not 0, which
								// would mean a wrong PIN.
								if (((NetcaPkiLib.IDeviceSet)deviceSet).Count == 0) {
										throw new System.Exception(StringTable.StringTable.GetString2(604324));
								}
								// Only the device at index 1 is tested, so with several devices
								// present the PIN is checked against that one alone. Returns 1 for
								// a correct PIN and 0 for a wrong one.
								if (((NetcaPkiLib.IDevice)((NetcaPkiLib.IDeviceSet)deviceSet)[1]).VerifyPwd(pin, 1)) {
										return 1;
								} else {
										return 0;
								}
						} catch (System.Exception ex) {
								WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2625916) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2624914) + ex.StackTrace);
								// Returns 2 for any exception, including the empty device set and
								// a failed device query.
								return 2;
						} finally {
								// Only clears the local references. Nothing is closed or released
								// explicitly.
								deviceSet = null;
								utilities = null;
						}
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override string GetDeviceNum()
				{
						// Collects the serial entries joined with no separator.
						string serial = "";
						try {
								System.Collections.ArrayList serialList = NewNETCA.NetcaPKI.getKeySerial();
								if (serialList != null) {
										foreach (object item in serialList) {
												// Null entries add nothing, because concatenating
												// null adds no text. For example, entries "A1", null
												// and "B2" give "A1B2".
												serial += item != null? item.ToString() : null;
										}
								} else {
										// A null list returns "". An empty list also ends as "",
										// through the loop adding nothing.
										return "";
								}
								// When the joined serial ends with this fixed suffix, the last 7
								// characters are removed. The suffix must stay exactly 7
								// characters long, or the cut will be misaligned.
								if (serial.EndsWith(StringTable.StringTable.GetString2(604374))) {
										serial = serial.Substring(0, serial.Length - 7);
								}
								// Example: a 20-character joined serial that ends with the suffix
								// comes back as its first 13 characters.
								return serial;
						} catch (System.Exception ex) {
								WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2625954) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2624914) + ex.StackTrace);
								return "";
						}
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override int GetCerType()
				{
						// Constant 1, independent of which certificates CertInit found.
						return 1;
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
				{
						// Builds a new dictionary with three fixed key and value pairs on each
						// call, so a caller that changes it does not affect later calls.
						return new System.Collections.Generic.Dictionary<string, string>{ { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) }, { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(604430) }, { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(606626) } };
				}
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public NetcaCertProvider()
				{
						// Both filters are fixed here and used only by CertInit's two lookups.
						signCertFilter = StringTable.StringTable.GetString2(612750);
						encryptCertFilter = StringTable.StringTable.GetString2(612872);
						// Starting with "" rather than null means getters called before CertInit
						// fail on the string type inside their try blocks and return "".
						signCert = "";
						encryptCert = "";
						// Two empty program IDs, which GetProgID returns unchanged.
						progIds = new string[2]{ "", "" };
				}
		}
}
