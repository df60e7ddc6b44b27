/*
 * Adapts a COM component, created from a class id held in resource strings, to the
 * NorvoBex.CommonCA contract by calling its methods by name through late-bound reflection. CAInit
 * creates the instance and stores it in a shared field, and most other methods reach the component
 * only through that field, so CAInit, CheckUserPin or VerifyDataSignature must have created it
 * first. The certificate getters share one path: ReadCertBlock pulls a text block from the
 * component and cuts a certificate string out of it, InvokeCertOperation selects a certificate by
 * a usage key, and QueryCertField reads one field from that certificate. Signing, verification and
 * key wrapping pass those strings and the caller's data straight to component methods.
 * CheckUserPin and GetDeviceNum also host ActiveX controls on a Form that is created but never
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Windows.Forms;
using System.Management;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using NorvoBex;

namespace CertificateAdapter
{
    /// <summary>
    /// Certificate adapter whose every operation goes through one late-bound COM object, so each
    /// component method is identified only by the resource string naming it in InvokeMember calls.
    /// </summary>
    class ComCertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// The COM instance shared by all methods; null until CAInit, CheckUserPin or
        /// VerifyDataSignature creates it and again after CAClose, and an InvokeMember call made
        /// while it is null throws NullReferenceException, which each caller's catch turns into an
        /// empty or failure result.
        /// </summary>
        private Object alvorio_clientsign_ca = null;
        /// <summary>
        /// Two ProgIDs built once per instance; GetProgID hands out this same array, so a caller
        /// that writes into it changes what later calls return.
        /// </summary>
        private string[] ARR_PROGID = { Resources.ResourceStrings.PegEaArn7r(1528668), Resources.ResourceStrings.PegEaArn7r(1528734) };

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed constant that does not depend on any instance state.
            return 102;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return ARR_PROGID;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
        {
            try
            {
                // Resolves the component type from a class id resource string; if no COM instance
                // can be created, the exception is logged and the method returns 0, and the field
                // keeps its previous value.
                Type componentType = Type.GetTypeFromCLSID(new System.Guid(Resources.ResourceStrings.PegEaArn7r(421616)));
                alvorio_clientsign_ca = Activator.CreateInstance(componentType);
                return 1;
            }
            catch (Exception ex)
            {
                // Error log format used throughout: a method-specific resource prefix, the
                // exception message, a newline, a shared second prefix and the stack trace.
                this.WriteLog(CABase.LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(1511554) + ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(1511584) + ex.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Only drops the reference; the COM object is released when the runtime collects its
            // wrapper, and every method that uses the field needs CAInit again after this.
            alvorio_clientsign_ca = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int d, string e, string i)
        {
            try
            {
                // Reports success without contacting the component, so a missing certificate only
                // shows up in later calls.
                return 1;
            }
            catch (System.Exception Ex)
            {
                this.WriteLog(CABase.LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(1511610) + Ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(1511584) + Ex.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ReadCertBlock()
        {
            try
            {
                // Calls a parameterless component method by name; its result is converted to text
                // twice below rather than held as a string.
                object certBlock = alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(292892), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[] { });
                // If the end marker is absent, IndexOf gives -1 and Substring(0, -1) throws
                // ArgumentOutOfRangeException, which the catch turns into "".
                int markerIndex = certBlock.ToString().IndexOf(Resources.ResourceStrings.PegEaArn7r(421856));
                string blockHead = certBlock.ToString().Substring(0, markerIndex);
                // Keeps everything after the second marker, skipping exactly two characters
                // whatever the marker's length; with the marker at index 3 in a 10-character head,
                // the result starts at 5 and is 10 - 3 - 2 = 5 characters long. If that marker is
                // missing, IndexOf is -1, so the start is 1 and the length is Length - 1, and the
                // head comes back without its first character.
                string strtemp = blockHead.Substring(blockHead.IndexOf(Resources.ResourceStrings.PegEaArn7r(421866)) + 2, blockHead.Length - blockHead.IndexOf(Resources.ResourceStrings.PegEaArn7r(421866)) - 2);
                return strtemp;
            }
            catch (Exception)
            {
                // Any failure, including a null component, yields an empty string, which the
                // callers pass on as the certificate input for their next call.
                return "";
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string InvokeCertOperation(string cert, string KeyUsage)
        {
            // Chooses a component call by ordinal string equality against three resource strings;
            // there is no try here, so exceptions reach the caller's catch.
            if (KeyUsage == Resources.ResourceStrings.PegEaArn7r(4504))
            {
                object extractedCert = alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(292528), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[]
				{
					cert
				});
                // ToString on a null component result throws NullReferenceException, which is left
                // to the caller.
                return extractedCert.ToString();
            }
            else if (KeyUsage == Resources.ResourceStrings.PegEaArn7r(4400))
            {
                object firstCert = alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(292528), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[]
				{
					cert
				});
                object secondCert = alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(292472), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[]
				{
					cert
				});
                if (firstCert != secondCert)
                {
                    return firstCert.ToString();
                }
                return firstCert.ToString();
            }
            else if (KeyUsage == Resources.ResourceStrings.PegEaArn7r(20854))
            {
                // The third usage key calls a different component method from the first two
                // branches.
                object extractedCert = alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(292472), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[]
				{
					cert
				});
                return extractedCert.ToString();
            }
            else
            {
                // An unrecognised usage key returns "", which the getters read as the signal to
                // retry with the fallback key.
                return "";
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string QueryCertField(string Cert, string Attribute)
        {
            // One special attribute is read by trying three field names in order through the same
            // component method, returning the first non-empty value; any other attribute name is
            // passed unchanged to a second method.
            if (Attribute == Resources.ResourceStrings.PegEaArn7r(972436))
            {
                object fieldValue = alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(292632), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[]
				{
					Cert,
					Resources.ResourceStrings.PegEaArn7r(1511640)
				});
                if (fieldValue.ToString() != "")
                {
                    return fieldValue.ToString();
                }
                fieldValue = alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(292632), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[]
				{
					Cert,
					Resources.ResourceStrings.PegEaArn7r(1511674)
				});
                if (fieldValue.ToString() != "")
                {
                    return fieldValue.ToString();
                }
                // The third attempt is returned even when it is empty.
                return alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(292632), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[]
				{
					Cert,
					Resources.ResourceStrings.PegEaArn7r(658288)
				}).ToString();
            }
            else
            {
                return alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(292598), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[]
				{
					Cert,
					Attribute
				}).ToString();
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Shared selection pattern: request the certificate with usage key 4400, and if
                // that yields "" retry with 4504.
                string cert = ReadCertBlock();
                string cert2 = InvokeCertOperation(cert, Resources.ResourceStrings.PegEaArn7r(4400));
                if (cert2 == "")
                {
                    cert2 = InvokeCertOperation(cert, Resources.ResourceStrings.PegEaArn7r(4504));
                }
                // The attribute name here is the same resource string that serves as the third
                // usage key in InvokeCertOperation.
                return QueryCertField(cert2, Resources.ResourceStrings.PegEaArn7r(20854));
            }
            catch (System.Exception Ex)
            {
                this.WriteLog(CABase.LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(1511716) + Ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(1511584) + Ex.StackTrace);
                return "";
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                string cert = ReadCertBlock();
                string cert2 = InvokeCertOperation(cert, Resources.ResourceStrings.PegEaArn7r(4400));
                if (cert2 == "")
                {
                    cert2 = InvokeCertOperation(cert, Resources.ResourceStrings.PegEaArn7r(4504));
                }
                // Same certificate selection as GetCertSN, differing only in the attribute
                // requested.
                return QueryCertField(cert2, Resources.ResourceStrings.PegEaArn7r(972356));
            }
            catch (System.Exception Ex)
            {
                this.WriteLog(CABase.LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(1511750) + Ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(1511584) + Ex.StackTrace);
                return "";
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                string certValidDate = "";
                string cert = ReadCertBlock();
                string cert2 = InvokeCertOperation(cert, Resources.ResourceStrings.PegEaArn7r(4400));
                if (cert2 == "")
                {
                    cert2 = InvokeCertOperation(cert, Resources.ResourceStrings.PegEaArn7r(4504));
                }
                // The raw value is expected to be a string of at least 14 digits laid out as year,
                // month, day, hour, minute, second.
                certValidDate = QueryCertField(cert2, Resources.ResourceStrings.PegEaArn7r(1511786));
                // Reformats positionally: "12340506070809" becomes "1234", separator, "5",
                // separator, "6", another separator, "07", a third separator, "08", that separator
                // again, and "09". Month and day lose leading zeros, so a "00" field becomes
                // empty, while hour, minute and second keep theirs; input shorter than 14
                // characters throws, and the catch returns "".
                certValidDate = certValidDate.Substring(0, 4) + Resources.ResourceStrings.PegEaArn7r(122) + certValidDate.Substring(4, 2).TrimStart(new char[]
				{
					'0'
				}) + Resources.ResourceStrings.PegEaArn7r(122) + certValidDate.Substring(6, 2).TrimStart(new char[]
				{
					'0'
				}) + Resources.ResourceStrings.PegEaArn7r(1204) + certValidDate.Substring(8, 2) + Resources.ResourceStrings.PegEaArn7r(116) + certValidDate.Substring(10, 2) + Resources.ResourceStrings.PegEaArn7r(116) + certValidDate.Substring(12, 2);
                return certValidDate;
            }
            catch (System.Exception Ex)
            {
                this.WriteLog(CABase.LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(1511794) + Ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(1511584) + Ex.StackTrace);
                return "";
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string strParam)
        {
            try
            {
                string cert = ReadCertBlock();
                string cert2 = InvokeCertOperation(cert, Resources.ResourceStrings.PegEaArn7r(4400));
                if (cert2 == "")
                {
                    cert2 = InvokeCertOperation(cert, Resources.ResourceStrings.PegEaArn7r(4504));
                }
                // The distinguished name is read with a fixed attribute resource string.
                return QueryCertField(cert2, Resources.ResourceStrings.PegEaArn7r(1511832));
            }
            catch (System.Exception Ex)
            {
                this.WriteLog(CABase.LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(1511840) + Ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(1511584) + Ex.StackTrace);
                return "";
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                string cert = ReadCertBlock();
                string cert2 = InvokeCertOperation(cert, Resources.ResourceStrings.PegEaArn7r(4400));
                if (cert2 == "")
                {
                    cert2 = InvokeCertOperation(cert, Resources.ResourceStrings.PegEaArn7r(4504));
                }
                // Returns the selected certificate string itself rather than any field from it.
                return cert2;
            }
            catch (System.Exception Ex)
            {
                this.WriteLog(CABase.LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(1511878) + Ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(1511584) + Ex.StackTrace);
                return "";
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string strOrg, short attach)
        {
            try
            {
                string cert = ReadCertBlock();
                // Signs with the unparsed block from ReadCertBlock, not a usage-selected
                // certificate, passing it with the caller's data.
                object signature = alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(293296), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[]
				{
					cert,
					strOrg
				});
                // An empty signature is reported as the resource string 4504 rather than "", while
                // exceptions return ""; callers see different values for the two outcomes.
                if (signature.ToString() == "")
                {
                    return Resources.ResourceStrings.PegEaArn7r(4504);
                }
                return signature.ToString();
            }
            catch (System.Exception Ex)
            {
                // The log entry ends with a separator and the full input data strOrg.
                this.WriteLog(CABase.LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(1511918) + Ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(1511584) + Ex.StackTrace + Resources.ResourceStrings.PegEaArn7r(11418) + strOrg);
                return "";
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string strOrg, string strSrc, string base64Cert, short attach, string provider, short isTimeStampSign, short isVerifyCert)
        {
            try
            {
                string xmlSign = ReadCertBlock();
                // The verification certificate is chosen with usage key 4504 only, with no
                // fallback.
                string cert = InvokeCertOperation(xmlSign, Resources.ResourceStrings.PegEaArn7r(4504));
                object verifyResult = alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(293458), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[]
				{
					cert,
					strOrg,
					base64Cert
				});
                // Only a result equal to resource string 731424 maps to 4400; any other result
                // maps to 4504, and so does an exception, after it is logged.
                if (verifyResult.ToString() == Resources.ResourceStrings.PegEaArn7r(731424))
                {
                    return Resources.ResourceStrings.PegEaArn7r(4400);
                }
                return Resources.ResourceStrings.PegEaArn7r(4504);
            }
            catch (System.Exception Ex)
            {
                this.WriteLog(CABase.LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(1511942) + Ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(1511584) + Ex.StackTrace);
                return Resources.ResourceStrings.PegEaArn7r(4504);
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string VerifyDataSignature(string strOrg, string xmlSign, string base64Cert, short attach, string provider, short isTimeStampSign, short isVerifyCert)
        {
            try
            {
                // Creates the component on demand, so this method works without a prior CAInit; an
                // instance it creates stays in the shared field for later calls.
                if (alvorio_clientsign_ca == null)
                {
                    Type componentType = Type.GetTypeFromCLSID(new System.Guid(Resources.ResourceStrings.PegEaArn7r(421616)));
                    alvorio_clientsign_ca = Activator.CreateInstance(componentType);
                }
                // Verifies using the caller-supplied xmlSign and base64Cert instead of reading the
                // device block.
                object verifyResult = alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(293458), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[]
				{
					xmlSign,
					strOrg,
					base64Cert
				});
                // A result equal to 731424 returns 4504, any other result returns 4400, and an
                // exception also returns 4400 with nothing logged.
                if (verifyResult.ToString() == Resources.ResourceStrings.PegEaArn7r(731424))
                {
                    return Resources.ResourceStrings.PegEaArn7r(4504);
                }
                return Resources.ResourceStrings.PegEaArn7r(4400);
            }
            catch (System.Exception)
            {
                return Resources.ResourceStrings.PegEaArn7r(4400);
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                string cert = ReadCertBlock();
                // The encryption certificate is requested with the third usage key first, then
                // with 4504 if that is empty.
                string cert2 = InvokeCertOperation(cert, Resources.ResourceStrings.PegEaArn7r(20854));
                if (cert2 == "")
                {
                    cert2 = InvokeCertOperation(cert, Resources.ResourceStrings.PegEaArn7r(4504));
                }
                return cert2;
            }
            catch (System.Exception Ex)
            {
                this.WriteLog(CABase.LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(1511966) + Ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(1511584) + Ex.StackTrace);
                return "";
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string strOrg, string path)
        {
            // Takes the certificate from the file at path when it exists, otherwise from the
            // device; after that both branches make the same sequence of component calls.
            if (File.Exists(path))
            {
                try
                {
                    ShowLog(Resources.ResourceStrings.PegEaArn7r(1512006));
                    // Reads the file as text and removes every occurrence of two resource strings
                    // before the result is used as the certificate.
                    string b64erptcert = File.ReadAllText(path).Replace(Resources.ResourceStrings.PegEaArn7r(752), "").Replace(Resources.ResourceStrings.PegEaArn7r(810), "");
                    // A certificate field decides which of two numeric settings is sent to the
                    // component; this configuration call has to come before the wrap call so that
                    // the wrap uses it.
                    string p_group = QueryCertField(b64erptcert, Resources.ResourceStrings.PegEaArn7r(349616));
                    if (p_group == Resources.ResourceStrings.PegEaArn7r(111744))
                    {
                        alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(293214), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[]
						{
							1026
						});
                    }
                    else
                    {
                        alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(293214), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[]
						{
							8194
						});
                    }
                    // Wraps the caller's data with the file certificate; the result is kept for
                    // return after the follow-up call.
                    object wrappedKey = alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(292404), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[]
					{
						b64erptcert,
						strOrg
					});
                    // A parameterless component call made after wrapping; its result is only
                    // written to the on-screen log.
                    object followUpResult = alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(292730), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[]
					{
					});
                    ShowLog(Resources.ResourceStrings.PegEaArn7r(1512036) + followUpResult.ToString());
                    return wrappedKey.ToString();
                }
                catch (System.Exception Ex)
                {
                    this.WriteLog(CABase.LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(1512050) + Ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(1511584) + Ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog(Resources.ResourceStrings.PegEaArn7r(1512082));
                    // Device path: the block is read and the certificate selected as in
                    // GetCertEncrypt.
                    string cert = ReadCertBlock();
                    string cert2 = InvokeCertOperation(cert, Resources.ResourceStrings.PegEaArn7r(20854));
                    if (cert2 == "")
                    {
                        cert2 = InvokeCertOperation(cert, Resources.ResourceStrings.PegEaArn7r(4504));
                    }
                    string p_group2 = QueryCertField(cert2, Resources.ResourceStrings.PegEaArn7r(349616));
                    if (p_group2 == Resources.ResourceStrings.PegEaArn7r(111744))
                    {
                        alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(293214), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[]
						{
							1026
						});
                    }
                    else
                    {
                        alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(293214), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[]
						{
							8194
						});
                    }
                    // Wraps with the selected certificate cert2; the return value is wrappedKey,
                    // while followUpResult is only logged.
                    object wrappedKey = alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(292404), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[]
					{
						cert2,
						strOrg
					});
                    object followUpResult = alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(292730), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[]
					{
					});
                    ShowLog(Resources.ResourceStrings.PegEaArn7r(1512036) + followUpResult.ToString());
                    return wrappedKey.ToString();
                }
                catch (System.Exception Ex)
                {
                    this.WriteLog(CABase.LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(1512112) + Ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(1511584) + Ex.StackTrace);
                    return "";
                }
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string strSignedStr)
        {
            string strResult;
            try
            {
                string cert = ReadCertBlock();
                // The selected certificate cert2 is used only to read the field that chooses the
                // numeric setting below.
                string cert2 = InvokeCertOperation(cert, Resources.ResourceStrings.PegEaArn7r(20854));
                if (cert2 == "")
                {
                    cert2 = InvokeCertOperation(cert, Resources.ResourceStrings.PegEaArn7r(4504));
                }
                string p_group = QueryCertField(cert2, Resources.ResourceStrings.PegEaArn7r(349616));
                if (p_group == Resources.ResourceStrings.PegEaArn7r(111744))
                {
                    alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(293214), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[]
					{
						1026
					});
                }
                else
                {
                    alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(293214), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[]
					{
						8194
					});
                }
                // Unwrapping is given the unparsed block from ReadCertBlock together with the
                // caller's input, not cert2.
                object unwrappedKey = alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(292336), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[]
				{
					cert,
					strSignedStr
				}).ToString();
                // Same parameterless follow-up call as in GetEncryptSK, made after unwrapping; its
                // result is discarded.
                alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(292730), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[]
				{
				});
                strResult = unwrappedKey.ToString();
            }
            catch (System.Exception Ex)
            {
                this.WriteLog(CABase.LogLevel.Error, Resources.ResourceStrings.PegEaArn7r(1512144) + Ex.Message + Environment.NewLine + Resources.ResourceStrings.PegEaArn7r(1511584) + Ex.StackTrace);
                // Every failure, whether in block reading, field query or unwrapping, ends as ""
                // after being logged.
                strResult = "";
            }
            return strResult;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // A new builder on each call, filled with 19 resource strings in fixed order, each
            // followed by a line break.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(Resources.ResourceStrings.PegEaArn7r(1512172));
            sb.AppendLine(Resources.ResourceStrings.PegEaArn7r(1512990));
            sb.AppendLine(Resources.ResourceStrings.PegEaArn7r(1513844));
            sb.AppendLine(Resources.ResourceStrings.PegEaArn7r(1514148));
            sb.AppendLine(Resources.ResourceStrings.PegEaArn7r(1515198));
            sb.AppendLine(Resources.ResourceStrings.PegEaArn7r(1516230));
            sb.AppendLine(Resources.ResourceStrings.PegEaArn7r(1517210));
            sb.AppendLine(Resources.ResourceStrings.PegEaArn7r(1518192));
            sb.AppendLine(Resources.ResourceStrings.PegEaArn7r(1518548));
            sb.AppendLine(Resources.ResourceStrings.PegEaArn7r(1519534));
            sb.AppendLine(Resources.ResourceStrings.PegEaArn7r(1519876));
            sb.AppendLine(Resources.ResourceStrings.PegEaArn7r(1520964));
            sb.AppendLine(Resources.ResourceStrings.PegEaArn7r(1521904));
            sb.AppendLine(Resources.ResourceStrings.PegEaArn7r(1522914));
            sb.AppendLine(Resources.ResourceStrings.PegEaArn7r(1524024));
            sb.AppendLine(Resources.ResourceStrings.PegEaArn7r(1525326));
            sb.AppendLine(Resources.ResourceStrings.PegEaArn7r(1526808));
            sb.AppendLine(Resources.ResourceStrings.PegEaArn7r(1527714));
            sb.AppendLine(Resources.ResourceStrings.PegEaArn7r(1528204));
            return sb;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            // No control name is supplied for this adapter.
            return "";
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            // Returns the same resource string that InvokeCertOperation uses as its first usage
            // key.
            return Resources.ResourceStrings.PegEaArn7r(4400);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // Three resource lines, each ended with a line break, in a new builder.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(Resources.ResourceStrings.PegEaArn7r(1528458));
            sb.AppendLine(Resources.ResourceStrings.PegEaArn7r(1493478));
            sb.AppendLine(Resources.ResourceStrings.PegEaArn7r(174156));
            return sb;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            // Returns an empty builder, so callers receive no script for this mode.
            return sb;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string userPin)
        {
            Form fmFather = null;
            try
            {
                // Always creates a new component instance and replaces the shared field, even when
                // CAInit has already run.
                Type componentType = Type.GetTypeFromCLSID(new System.Guid(Resources.ResourceStrings.PegEaArn7r(421616)));
                alvorio_clientsign_ca = Activator.CreateInstance(componentType);
                // Repeats ReadCertBlock's parsing inline without its catch, so a missing marker
                // throws straight into this method's catch, which returns 0.
                object certBlock = alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(292892), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[] { });
                int index = certBlock.ToString().IndexOf(Resources.ResourceStrings.PegEaArn7r(421856));
                string blockHead = certBlock.ToString().Substring(0, index);
                string cert = blockHead.Substring(blockHead.IndexOf(Resources.ResourceStrings.PegEaArn7r(421866)) + 2, blockHead.Length - blockHead.IndexOf(Resources.ResourceStrings.PegEaArn7r(421866)) - 2);
                // No certificate means 0 before any PIN check is made.
                if (string.IsNullOrEmpty(cert))
                {
                    return 0;
                }
                // If the component accepts the PIN, the method returns at once; the control below
                // is used only when this check does not succeed.
                int pinResult = VerifyUserPin(cert, userPin);
                if (pinResult == 1)
                {
                    return 1;
                }
                // Adding the ActiveX wrapper to a Form's Controls between BeginInit and EndInit
                // gives it a container before CheckUserPin is called on it.
                AxIWEBOALib.AxDocEdit axDocEdit = new AxIWEBOALib.AxDocEdit();
                fmFather = new System.Windows.Forms.Form();
                axDocEdit.BeginInit();
                fmFather.Controls.Add(axDocEdit);
                axDocEdit.EndInit();
                // The control's own result is returned unchanged, so values other than 0 and 1 can
                // reach the caller.
                pinResult = axDocEdit.CheckUserPin(5, userPin, "");
                return pinResult;
            }
            catch (System.Exception)
            {
                return 0;
            }
            finally
            {
                // Only the local reference is cleared; the Form and the control are neither shown
                // nor disposed here.
                fmFather = null;
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int VerifyUserPin(string x509, string str)
        {
            // The unboxing cast assumes the component returns a bool; a null or non-bool result
            // throws, and there is no catch here, so callers other than CheckUserPin must handle
            // it.
            bool pinValid = (bool)alvorio_clientsign_ca.GetType().InvokeMember(Resources.ResourceStrings.PegEaArn7r(293008), System.Reflection.BindingFlags.InvokeMethod, null, alvorio_clientsign_ca, new object[]
			{
				x509,
				str
			});
            if (pinValid)
            {
                return 1;
            }
            return 0;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
            Form fmFather = null;
            try
            {
                // Same hosting sequence as in CheckUserPin: create the control, add it to a Form
                // inside BeginInit and EndInit, then call it.
                axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                axOcxToChen.BeginInit();
                fmFather = new System.Windows.Forms.Form();
                fmFather.Controls.Add(axOcxToChen);
                axOcxToChen.EndInit();
                string resultserial = axOcxToChen.ReadSerial(4);
                // The control is disposed before returning; a null or empty serial becomes "".
                axOcxToChen.Dispose();
                if (!string.IsNullOrEmpty(resultserial))
                {
                    return resultserial;
                }
                return "";
            }
            catch (System.Exception ex)
            {
                // Unlike the other getters, exceptions are passed to the caller instead of being
                // logged and mapped to "".
                throw ex;
            }
            finally
            {
                fmFather = null;
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Three fixed pairs; Dictionary.Add throws on a duplicate key, so the three key
            // resource strings have to differ.
            Dictionary<string, string> head = new Dictionary<string, string>();
            head.Add(Resources.ResourceStrings.PegEaArn7r(21008), Resources.ResourceStrings.PegEaArn7r(21020));
            head.Add(Resources.ResourceStrings.PegEaArn7r(21032), Resources.ResourceStrings.PegEaArn7r(589422));
            head.Add(Resources.ResourceStrings.PegEaArn7r(23024), Resources.ResourceStrings.PegEaArn7r(592402));
            return head;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool IsNeedCheckCertEncrypt()
        {
            // Constant false, independent of the certificates read above.
            return false;
        }
    }
}
