/*
 * Provides a CommonCA implementation that reads certificates, signs, verifies, encrypts, decrypts
 * and checks PINs through one of two COM back ends chosen by deviceNum. Kind 1 drives NetcaPkiLib
 * objects through late-bound reflection, and kind 2 drives a DS20SignLib control and its filtered
 * certificate collection. CAInit stores the kind in devicenum and creates only that back end's
 * object. CertInit then fills signCert/enCert (kind 1) or the clientSignCerts/clientEncCerts lists
 * (kind 2), and the certificate getters, SignData and the key-based GetEncryptSK read that state,
 * so CAInit and CertInit must run first. Server-side verification tries the kind-1 path first and
 * falls back to the kind-2 path, creating either object on demand. EpClientJS, EpClientJS4JS and
 * EpClientObj emit browser script and object tags that repeat the same two-path logic in the page.
 */
using AxIWEBOALib;
using DS20SignLib;
using Microsoft.Win32;
using NETCA;
using NetcaPkiLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;

namespace NorvoBex.ZTJCA
{
	/// <summary>
	/// Most public operations catch every exception, log it and return an empty string, 0 or "1"
	/// instead of throwing, so callers must test the returned value rather than rely on exceptions.
	/// </summary>
	internal class ZTJCAImp : NorvoBex.CommonCA
	{
		public ZTJCAImp()
		{
		}

		/// <summary>
		/// Kind-1 utility object created from the CLSID below. Every NetcaPkiLib call goes through
		/// Type.InvokeMember on it, so method names and argument counts are checked only at run
		/// time. NETDataVerifyOnServer and the soft-certificate branch of GetEncryptSK may create
		/// or replace it.
		/// </summary>
		private object NETUtilObj;
		/// <summary>
		/// Kind-2 signing control. Its Filter decides what Certificates returns, so createList must
		/// run before the collection is read. TELNOTORDataVerifyOnServer and GetEncryptSK can also
		/// create or replace it.
		/// </summary>
		private DS20SignLib.DS20SignCtlClass objectGFA;
		/// <summary>
		/// Filled on kind 2 by CertInit, GetCertEncrypt and GetDecryptSK. The getters always read
		/// element 0, so an empty list makes them throw into their catch and return an empty
		/// string.
		/// </summary>
		private ArrayList clientSignCerts = new ArrayList();
		private ArrayList clientEncCerts = new ArrayList();
		/// <summary>
		/// Filter expressions passed to GetUserCert for the signature certificate (selector 2) and
		/// the encryption certificate (selector 1). The same strings are repeated in the generated
		/// JavaScript.
		/// </summary>
		private string sigfilter = "InValidity='True'&&CertType='Signature'&&(IssuerCN~'NETCA')";
		private string encfilter = "InValidity='True'&&CertType='Encrypt'&&(IssuerCN~'NETCA')";
		/// <summary>
		/// Both start as empty strings, not certificate objects. A kind-1 getter called before
		/// CertInit therefore reflects on System.String, fails to find the member, and returns
		/// empty through its catch.
		/// </summary>
		private object signCert = "";
		private object enCert = "";
		/// <summary>
		/// Stays -1 until CAInit, CheckUserPin or GetDeviceNum assigns 1 or 2. With -1, every
		/// device-branching method skips both branches and returns its default value.
		/// </summary>
		private int devicenum = -1;
		/// <summary>
		/// Two empty entries, returned as they are by GetProgID.
		/// </summary>
		private string[] ProgIDS = new string[] { "", "" };

		/// <summary>
		/// Returns a fixed type code that does not depend on the connected device.
		/// </summary>
		public override int CAType()
		{
			return 95;
		}
		public override string[] GetProgID()
		{
			return ProgIDS;
		}
		/// <summary>
		/// Returns 1 after creating the back end for the detected kind, or 0 if detection or
		/// creation throws. The detected kind stays in devicenum and steers every later call.
		/// </summary>
		public override int CAInit(int CAType)
		{
			try {
                devicenum = deviceNum();
                if (devicenum == 1)
                {
                    Type NetUtilType;
                    // This is the same CLSID as the cryptoUtilObj tag in EpClientObj, so the
                    // server and the page use one component.
                    NetUtilType = System.Type.GetTypeFromCLSID(new Guid("FD4D8357-45B2-4321-B4B9-E722E98549ED"));
                    NETUtilObj = Activator.CreateInstance(NetUtilType);
                }
                else if (devicenum == 2)
                {
                    objectGFA = new DS20SignLib.DS20SignCtlClass();
                }
               
			}
			catch(Exception ex)
			{
				ShowLog("NETCA驱动初始化异常：" + ex.Message + Environment.NewLine +"NETCA错误堆栈为：" + ex.StackTrace);
                return 0;
			}
            return 1;
		}

        /// <summary>
        /// Returns 1 when NetcaPkiLib enumerates at least one device and 2 when it enumerates none.
        /// It also returns 1 if enumeration throws, so a failing library still selects the kind-1
        /// path.
        /// </summary>
        private int deviceNum()
        {
            try
            {
                Utilities NetcaUtil = new Utilities();
                DeviceSet NetcaDevSet = NetcaUtil.CreateDeviceSetObject();
                // Enumerates with the same arguments as the generated script's deviceNum, which
                // keeps the server's choice and the browser's choice in step.
                NetcaDevSet.GetAllDevice(-1, 0);
                if (NetcaDevSet.Count > 0)
                {
					return 1;
				}
				else
				{
                    return 2;
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "NETCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "NETCA错误堆栈为：" + ex.StackTrace);
                return 1;
            }
        }
        /// <summary>
        /// Drops both back-end references. devicenum and the certificate fields keep their values,
        /// so CAInit and CertInit are needed before the object is used again.
        /// </summary>
        public override void CAClose()
		{
			NETUtilObj = null;
			objectGFA = null;
		}
		/// <summary>
		/// Returns 1 on success, or 0 on an exception or, for kind 2, when the filtered collection
		/// is empty. Kind 1 asks the utility object for one signature certificate and one
		/// encryption certificate. Kind 2 rebuilds both certificate lists from scratch.
		/// </summary>
		public override int CertInit(int CertType, string szSignCert, string szEncCert)
		{
			try {
				if (devicenum == 1)
				{
					Utilities NetcaUtil = new Utilities();
					DeviceSet NetcaDevSet = NetcaUtil.CreateDeviceSetObject();
					// Selector 2 with sigfilter yields the signing certificate that SignData and
					// the getters use. Selector 1 with encfilter below yields the certificate used
					// for key-based encryption.
					signCert = NETUtilObj.GetType().InvokeMember("GetUserCert",
								BindingFlags.InvokeMethod, null, NETUtilObj, new object[]
								{
													2,
													sigfilter				
								}
							   );
					enCert = NETUtilObj.GetType().InvokeMember("GetUserCert",
								BindingFlags.InvokeMethod, null, NETUtilObj, new object[]
								{
													1,
													encfilter				
								}
							   );

				}
				else if (devicenum == 2)
				{
					// Sets the control's issuer filter so that the Certificates read next is
					// already narrowed.
					createList();
					DS20SignLib.Certificates certs = objectGFA.Certificates;
					int certCount = certs.Count;
					// An empty filtered collection returns 0 before the lists are cleared, so
					// lists from an earlier successful call survive.
					if (certCount == 0)
					{
						return 0;
					}
					else
					{
						// Clearing before refilling stops repeated calls from stacking duplicates,
						// and it guarantees that index 0 comes from this pass.
						clientSignCerts.Clear();
						clientEncCerts.Clear();
						for (int i = 0; i < certCount; i++)
						{
							object cert = certs[i];
							// KeySpec is read by reflection, and only text exactly equal to "2"
							// counts as signing. For example, "2" goes to clientSignCerts, while
							// "1" or a null KeySpec goes to clientEncCerts.
							object att = cert.GetType().InvokeMember("KeySpec", BindingFlags.GetProperty, null, cert, null);
							if (att != null && att.ToString().Equals("2"))
							{
								clientSignCerts.Add(certs[i]);
							}
							else
							{
								clientEncCerts.Add(certs[i]);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				ShowLog("NETCA证书初始化异常：" + ex.Message + Environment.NewLine + "NETCA错误堆栈为：" + ex.StackTrace);
                return 0;
			}
            return 1;
		}
		/// <summary>
		/// Clears the control's filter, then sets each part that is not null. An empty string is
		/// not null, so Issuer's call with "" sets Subject and SerialNumber to empty text rather
		/// than leaving them unset. objectGFA must already exist, or this throws.
		/// </summary>
		public void SetFilters(string varIssuerDn, string varSubjectDn, string varSn)
		{
			DS20SignLib.Filter objFilter = objectGFA.Filter;
			objFilter.Clear();
			if (varIssuerDn != null)
			{
				objFilter.Issuer = varIssuerDn;
			}
			if (varSubjectDn != null)
			{
				objFilter.Subject = varSubjectDn;
			}
			if (varSn != null)
			{
				objFilter.SerialNumber = varSn;
			}
		}

		/// <summary>
		/// Reverses the comma-separated parts of a DN and passes the result as the issuer filter.
		/// Example: "CN=A,OU=B,C=CN" is rebuilt as "C=CN,OU=B,CN=A," and then loses its trailing
		/// comma. Spaces are kept, so "CN=A, C=CN" yields " C=CN,CN=A".
		/// </summary>
		public void Issuer(string dnCfg)
		{
			String[] strDn = dnCfg.ToString().Split(new Char[] { ',' });
			String issuerDN = "";
			for (int i = strDn.Length - 1; i >= 0; i--)
			{
				issuerDN += strDn[i] + ",";
			}
			// Split always returns at least one element, so the loop always appends at least one
			// comma and this removal never sees an empty string. An empty dnCfg ends as an empty
			// filter.
			issuerDN = issuerDN.Substring(0, issuerDN.Length - 1);
			SetFilters(issuerDN, "", "");
		}

		/// <summary>
		/// Tries three issuer DNs in order and stops at the first whose filtered collection is not
		/// empty. If none match, the third filter stays in place. Issuer reverses each DN, so the
		/// third, written in the opposite part order to the first, reaches the control in the first
		/// one's order but with different spacing.
		/// </summary>
		private void createList()
		{
			string issuerDN = "CN = ROOT CERTIFICATE FOR GFA TRUST NETWORK,OU = GFA TRUST NETWORK,O = CIECC,L = BETDA,S = BEIJING,C = CN";
			Issuer(issuerDN);
			DS20SignLib.Certificates certs = objectGFA.Certificates;
			if (certs.Count > 0)
				return;

			issuerDN = "CN = Demo_RSASign,E = demo@ec.com.cn,OU = CIECC,O = GFA,S = BEIJING,C = CN";
			Issuer(issuerDN);
			certs = objectGFA.Certificates;
			if (certs.Count > 0)
				return;

			issuerDN = "C=CN, S=BEIJING, L=BETDA, O=CIECC, OU=GFA TRUST NETWORK, CN=ROOT CERTIFICATE FOR GFA TRUST NETWORK";
			Issuer(issuerDN);
			// This last read is left unused here; callers read Certificates again themselves after
			// createList returns.
			certs = objectGFA.Certificates;
		}

		/// <summary>
		/// Reads SerialNumber from signCert (kind 1) or from the first signing certificate (kind
		/// 2). Any failure, including an empty list or a missing CertInit, is logged and yields "".
		/// </summary>
		public override string GetCertSN()
		{
			try
			{
				string rtn = "";
				if (devicenum == 1)
				{
					rtn = signCert.GetType().InvokeMember("SerialNumber",
								BindingFlags.GetProperty, null, signCert, null
							   ).ToString();
				}
				else if (devicenum == 2)
				{
					
					object cert = clientSignCerts[0];
					rtn = cert.GetType().InvokeMember("SerialNumber",
								BindingFlags.GetProperty, null, cert, null
							   ).ToString();
				}
				return rtn;
			}
			catch (Exception ex)
			{
				ShowLog("NETCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "NETCA错误堆栈为：" + ex.StackTrace);
                return "";
			}
		}
		/// <summary>
		/// Kind 1 reads SubjectCN and kind 2 reads CommonName. Both come from the signing
		/// certificate only, never from the encryption certificate.
		/// </summary>
		public override string GetCertUnitName()
		{
			try
			{
				string rtn = "";
				if (devicenum == 1)
				{
					rtn = signCert.GetType().InvokeMember("SubjectCN",
									BindingFlags.GetProperty, null, signCert, null
								   ).ToString();
				}
				else if (devicenum == 2)
				{
                    object cert = clientSignCerts[0];
					rtn = cert.GetType().InvokeMember("CommonName",
									BindingFlags.GetProperty, null, cert, null
								   ).ToString();
				}
				return rtn;
			}
			catch (Exception ex)
			{
				ShowLog("NETCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "NETCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}
		/// <summary>
		/// Kind 1 takes the first eight characters of GetStringInfo(31) and inserts dashes, so
		/// "12345678…" becomes "1234-56-78"; a value shorter than eight characters throws and
		/// returns "". Kind 2 returns the text of ValidTo, so the two kinds can give differently
		/// formatted results.
		/// </summary>
		public override string GetCertValidDate()
		{
			try
			{
				string rtn = "";
				if (devicenum == 1)
				{
					object value = signCert.GetType().InvokeMember("GetStringInfo",
										BindingFlags.InvokeMethod, null, signCert, new object[]
										{
													31					
										}
								   );
					rtn = value.ToString().Substring(0, 4) + "-";
					rtn += value.ToString().Substring(4, 2) + "-";
					rtn += value.ToString().Substring(6, 2);
				}
				else if (devicenum == 2)
				{
					object cert = clientSignCerts[0];
					rtn = cert.GetType().InvokeMember("ValidTo",
										BindingFlags.GetProperty, null, cert, null
									   ).ToString();
				}
				return rtn;
			}
			catch (Exception ex)
			{
				ShowLog("NETCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "NETCA错误堆栈为：" + ex.StackTrace);
                return "";
			}
		}
		/// <summary>
		/// Returns the issuer text of the signing certificate. Kind 1 reads the lower-case "issuer"
		/// member and kind 2 reads "Issuer".
		/// </summary>
		public override string GetCertDN(string WhichDN)
		{
			try
			{
				string rtn = "";
				if (devicenum == 1)
				{
					rtn = signCert.GetType().InvokeMember("issuer",
									BindingFlags.GetProperty, null, signCert, null
								   ).ToString();
				}
				else if (devicenum == 2)
				{
					object cert = clientSignCerts[0];
					rtn = cert.GetType().InvokeMember("Issuer",
									BindingFlags.GetProperty, null, cert, null
								   ).ToString();
				}
				return rtn;
			}
			catch (Exception ex)
			{
				ShowLog("NETCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "NETCA错误堆栈为：" + ex.StackTrace);
                return "";
			}
		}
		/// <summary>
		/// Returns the signing certificate in encoded text form: Encode(3) for kind 1 and
		/// GetEncodedCert for kind 2. With no device kind set, the result is "".
		/// </summary>
		public override string GetCertConext()
		{
			try
			{
				string rtn = "";
				if (devicenum == 1)
				{
					object oData = signCert.GetType().InvokeMember("Encode",
										BindingFlags.InvokeMethod, null, signCert, new object[]
										{
													3					
										}
								   );
                    return oData.ToString();
				}
				else if (devicenum == 2)
				{
					object cert = clientSignCerts[0];
					rtn = cert.GetType().InvokeMember("GetEncodedCert",
										BindingFlags.InvokeMethod, null, cert, null
									   ).ToString();
				}
				return rtn;
			}
			catch (Exception ex)
			{
				ShowLog("NETCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "NETCA错误堆栈为：" + ex.StackTrace);
                return "";
			}
		}
		/// <summary>
		/// Produces a base64 signature over strData. Kind 1 builds an attached signed-data object
		/// (Detached = 0), so the content travels inside the signature and NETDataVerifyOnServer's
		/// non-detached branch can recover and compare it. Kind 2 delegates to SignMessage on the
		/// first signing certificate. A failure logs the original text and returns "".
		/// </summary>
		public override string SignData(string strData, short nDigest)
		{
			try
			{
				string rtn = "";
                if (devicenum == 1)
                {
                    object SignDataObj = NETUtilObj.GetType().InvokeMember("CreateSignedDataObject",
                                    BindingFlags.InvokeMethod, null, NETUtilObj, null
                                );
                    // PublicKeyAlgorithm text "1" selects algorithm 4. Any other value, including
                    // an unexpected one, selects 25.
                    string pubKeyParame = signCert.GetType().InvokeMember("PublicKeyAlgorithm",
                                    BindingFlags.GetProperty, null, signCert, null
                                ).ToString();
                    int alogrithem = 0;
                    if (pubKeyParame == "1")	//1:RSA   2:ECC
                    {
                        alogrithem = 4;    //4:ShaWithRSA
                    }
                    else
                    {
                        alogrithem = 25;    //25:SM3withSM2,  //26:SHA1WithSM2
                    }
                    // Converts the string to bytes with code page 65001, so that signer and
                    // verifier work on identical bytes. NETDataVerifyOnServer encodes the original
                    // text the same way.
                    object Content = NETUtilObj.GetType().InvokeMember("Encode",
                                    BindingFlags.InvokeMethod, null, NETUtilObj, new object[]
                                    {
												strData,
							65001 ////UTF-8	
						}
                                );
                    // Binds the signCert set by CertInit. Before CertInit it is still a string,
                    // and this call fails into the catch.
                    SignDataObj.GetType().InvokeMember("SetSignCertificate",
                            BindingFlags.InvokeMethod, null, SignDataObj, new object[]
                            {
									    signCert,
									    "",
									    true				
						}
                        );

                    SignDataObj.GetType().InvokeMember("Detached",
                            BindingFlags.SetProperty, null, SignDataObj, new object[]
                            {
									    0					
						}
                        );

                    SignDataObj.GetType().InvokeMember("SetSignAlgorithm",
                            BindingFlags.InvokeMethod, null, SignDataObj, new object[]
                            {
									    1,
									alogrithem				
						}
                        );

                    object signContent = SignDataObj.GetType().InvokeMember("Sign",
                                                        BindingFlags.InvokeMethod, null, SignDataObj, new object[]
                                                        {
														        Content,
														        1					
													        }
                                                    );

                    // Base64 flag 0 here matches the Base64Decode flag 0 in NETDataVerifyOnServer.
                    // The encryption path uses flag 1 at both ends instead.
                    rtn = NETUtilObj.GetType().InvokeMember("Base64Encode",
                                        BindingFlags.InvokeMethod, null, NETUtilObj, new object[]
                                        {
													    signContent,
													    0					
                        }
                                    ).ToString();
                }
                else if (devicenum == 2)
                {
                    object cert = clientSignCerts[0];
                    // The result of this kind-2 signature is checked on the server by
                    // TELNOTORDataVerifyOnServer, which the verify methods reach when the kind-1
                    // check does not return "0".
                    rtn = cert.GetType().InvokeMember("SignMessage",
                                        BindingFlags.InvokeMethod, null, cert, new object[]
                                        {
													    strData,
													  				
                        }
                                    ).ToString();
                }
                return rtn;
            }
			catch (Exception ex)
			{
				ShowLog("NETCA签名异常：" + ex.Message + Environment.NewLine + "NETCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
			}
		}
		/// <summary>
		/// Returns "1" for a valid signature and "0" otherwise, which is the opposite of
		/// DataVerifyOnServer's codes. Example: the kind-1 check returns "1" and the kind-2 check
		/// returns "0", so rtn becomes "0" and the method returns "1".
		/// </summary>
		public override string DataVerify(string strOrgData,
			string strCer,
			string StrDs,
			short nDigest,
			string strAddress,
			short intPort,
			short intSerVerify)
		{
            try
            {
                // Tries the kind-1 verifier whatever devicenum holds, so a signature from either
                // kind can be checked on any server.
                string rtn = NETDataVerifyOnServer(strOrgData, strCer, StrDs);
                if (rtn != "0")
                {
                    rtn = TELNOTORDataVerifyOnServer(strOrgData, strCer, StrDs);
                }
                if (rtn == "0")
                {
                    rtn = "1";
                }
                else
                {
                    rtn = "0";
                }
                return rtn;
            }
            catch (Exception ex)
            {
                ShowLog("NETCA验签异常：" + ex.Message + Environment.NewLine + "NETCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
		}

        /// <summary>
        /// Returns "0" when the kind-1 library verifies Ds against OrgDate and IsSignedBy(Ds, Cer)
        /// also holds. Every other outcome, including an exception, gives "1". It creates the
        /// utility object on demand, so it works without CAInit.
        /// </summary>
        public string NETDataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (NETUtilObj == null)
                {
                    Type NetUtilType;
                    NetUtilType = Type.GetTypeFromCLSID(new Guid("FD4D8357-45B2-4321-B4B9-E722E98549ED"));
                    NETUtilObj = Activator.CreateInstance(NetUtilType);
                }
                object oData = NETUtilObj.GetType().InvokeMember("Encode",
                                    BindingFlags.InvokeMethod, null, NETUtilObj, new object[]
                                    {
                                                OrgDate,
                                    65001 ////UTF-8	
                        }
                                );
                object signValue = NETUtilObj.GetType().InvokeMember("Base64Decode",
                                    BindingFlags.InvokeMethod, null, NETUtilObj, new object[]
                                    {
                                                Ds,
                                                0				
                        }
                                );
                object SignerObj = NETUtilObj.GetType().InvokeMember("CreateSignedDataObject",
                                BindingFlags.InvokeMethod, null, NETUtilObj, null
                                );
                // Passes false to SetVerifyValidity, as the generated script's verify body does,
                // so server and browser verify with the same setting.
                SignerObj.GetType().InvokeMember("SetVerifyValidity",
                                BindingFlags.InvokeMethod, null, SignerObj, new object[]
                                {
									    false
						}
                                );
                // The string test relies on the boxed bool's ToString giving "True". A detached
                // signature is checked against the re-encoded original. An attached one is opened,
                // and its content is compared with the original.
                string isDetach = SignerObj.GetType().InvokeMember("IsDetachedSign",
                                BindingFlags.InvokeMethod, null, SignerObj, new object[]
                                {
									    signValue
						}
                                ).ToString();
                object ret = false;
                if (isDetach == "True")
                {
                    ret = SignerObj.GetType().InvokeMember("DetachedVerify",
                                BindingFlags.InvokeMethod, null, SignerObj, new object[]
                                {
                                            oData,
                                            signValue,
                                            false
                        }
                                );
                }
                else
                {
                    object clear = SignerObj.GetType().InvokeMember("Verify",
                            BindingFlags.InvokeMethod, null, SignerObj, new object[]
                            {
                                            signValue,
                                            false
                            }
                        );
                    // Compares the content recovered from the signature with the re-encoded
                    // original, so a valid attached signature over different text still fails
                    // here.
                    ret = NETUtilObj.GetType().InvokeMember("ByteArrayCompare",
                        BindingFlags.InvokeMethod, null, NETUtilObj, new object[]
                        {
                                        oData,
                                        clear
                        }
                    );
                }
                // Both the cryptographic result and the signer check must pass; if either is
                // false, the method returns "1".
                if (ret.ToString().Equals("True") && IsSignedBy(Ds, Cer))
                {
                    ret = "0";
                }
                else
                {
                    ret = "1";
                }
                return ret.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "NETCA服务器验签异常：" + ex.Message + Environment.NewLine + "NETCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Kind-2 fallback verifier that uses the same rule of "0" for valid. VerifyMsg gives the
        /// signer certificate or null, and null, a signer that IsSigner rejects, or any exception
        /// gives "1". The control is created on demand and kept in objectGFA for later calls.
        /// </summary>
        public string TELNOTORDataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (objectGFA == null)
                {
                    objectGFA = new DS20SignLib.DS20SignCtlClass();
                }
                // The argument order matches the generated script's VerifyMsg(SinInfo, 0, OrgData)
                // call.
                var signcert = objectGFA.VerifyMsg(Ds, 0, OrgDate);
                if (signcert == null || !IsSigner(signcert, Cer))
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "NETCA服务器验签异常：" + ex.Message + Environment.NewLine + "NETCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }
			
		/// <summary>
		/// Uses the same two-step fallback as DataVerify but returns the inner code unchanged: "0"
		/// for valid and "1" for not valid.
		/// </summary>
		public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
		{
            try
            {
                string verifyResult = NETDataVerifyOnServer(OrgDate, Cer, Ds);
                if (verifyResult != "0")
                {
                    verifyResult = TELNOTORDataVerifyOnServer(OrgDate, Cer, Ds);
                }
                return verifyResult;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "NETCA服务器验签异常：" + ex.Message + Environment.NewLine + "NETCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
		}
		/// <summary>
		/// Kind 1 encodes the enCert set by CertInit. Kind 2 re-runs the filter and list building
		/// on every call, replacing the lists CertInit built, and returns "" when no certificate
		/// matches. If only signing certificates match, the empty encryption list throws into the
		/// catch.
		/// </summary>
		public override string GetCertEncrypt()
		{
			try
			{
				string rtn = "";
				if (devicenum == 1)
				{
					object oData = enCert.GetType().InvokeMember("Encode",
										BindingFlags.InvokeMethod, null, enCert, new object[]
										{
													3					
										}
								   );
					rtn = oData.ToString();
				}
				else if (devicenum == 2)
				{
					createList();
					DS20SignLib.Certificates certs3 = objectGFA.Certificates;
					int certCount = certs3.Count;
					if (certCount == 0)
					{
						return "";
					}
					else
					{
						clientSignCerts.Clear();
						clientEncCerts.Clear();
						for (int i = 0; i < certCount; i++)
						{
							object cert = certs3[i];
							object att = cert.GetType().InvokeMember("KeySpec", BindingFlags.GetProperty, null, cert, null);
							if (att != null && att.ToString().Equals("2"))
							{
								clientSignCerts.Add(certs3[i]);
							}
							else
							{
								clientEncCerts.Add(certs3[i]);
							}
						}
					}
					// Element 0 of the freshly rebuilt encryption list is the certificate whose
					// encoded form is returned.
					object cert1 = clientEncCerts[0];
					rtn = cert1.GetType().InvokeMember("GetEncodedCert",
										BindingFlags.InvokeMethod, null, cert1, null
									   ).ToString();
				}
				return rtn;
			}
			catch (Exception ex)
			{
				ShowLog("NETCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "NETCA错误堆栈为：" + ex.StackTrace);
                return "";
			}
		}
		/// <summary>
		/// Encrypts strData for a recipient. If strCertPath names an existing file, that PEM
		/// certificate is used with whichever library its issuer selects. Otherwise the certificate
		/// from the connected device is used. Both branches return base64 enveloped data, or "" on
		/// failure.
		/// </summary>
		public override string GetEncryptSK(string strData, string strCertPath)
		{
			string rtn;
			if (File.Exists(strCertPath))
			{
				ShowLog("\tZTJCA使用软证书加密");
				// Strips the PEM armour lines and every CR and LF. This leaves the bare base64
				// body that both Import and the library's Decode below receive.
				string sPubKeyData = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----","").Replace("-----END CERTIFICATE-----","");
				sPubKeyData = sPubKeyData.Replace("\r", "");
				sPubKeyData = sPubKeyData.Replace("\n", "");
				try
				{
					//check is GFA or Not
					X509Certificate2 certs = new X509Certificate2();

					// Imports the UTF-8 bytes of the base64 text only to read its Issuer name,
					// which decides the library used.
					byte[] bytes = Encoding.UTF8.GetBytes(sPubKeyData);
					certs.Import(bytes);
					if(certs.Issuer.Contains("GFA"))
					{
						// Replaces the shared objectGFA field with a new control, so later kind-2
						// calls on this instance use it.
						objectGFA = new DS20SignLib.DS20SignCtlClass();
						rtn = objectGFA.ExCertEncrypt(sPubKeyData, strData).ToString();
						return rtn;
					}

					Type NetUtilType;
					NetUtilType = Type.GetTypeFromCLSID(new Guid("FD4D8357-45B2-4321-B4B9-E722E98549ED"));
					// Likewise replaces the shared NETUtilObj. Later kind-1 signing and decryption
					// calls then go through this newly created object.
					NETUtilObj = Activator.CreateInstance(NetUtilType);
					object recipientcsp = NETUtilObj.GetType().InvokeMember("CreateCertificateObject",
										BindingFlags.InvokeMethod, null, NETUtilObj, null
								   );
					recipientcsp.GetType().InvokeMember("Decode",
										BindingFlags.InvokeMethod, null, recipientcsp, new object[]
										{
											sPubKeyData				
										}
								   );

					object originalCon = NETUtilObj.GetType().InvokeMember("Encode",
									BindingFlags.InvokeMethod, null, NETUtilObj, new object[]
									{
											strData,
									65001	//UTF-8		
									}
							   );

					// Envelopes the UTF-8 bytes for the decoded recipient certificate. The base64
					// flag 1 below matches the Base64Decode flag 1 in GetDecryptSK.
					object oEncryStr = NETUtilObj.GetType().InvokeMember("EnvelopedDataEncrypt",
										BindingFlags.InvokeMethod, null, NETUtilObj, new object[]
										{
											recipientcsp,
											originalCon					
										}
								   );

					rtn = NETUtilObj.GetType().InvokeMember("Base64Encode",
										BindingFlags.InvokeMethod, null, NETUtilObj, new object[]
										{
													oEncryStr,
													1					
										}
								   ).ToString();
				}
				catch (Exception ex)
				{
                    ShowLog("NETCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "NETCA错误堆栈为：" + ex.StackTrace);
                    rtn = "";
				}
			}
			else
			{
				ShowLog("\tNETCA使用CA锁加密");
				try
				{
					string rtn1 = "";
                    // In this key-based branch, kind 1 needs the enCert set by CertInit. Kind 2
                    // needs clientEncCerts filled; otherwise index 0 throws and the method returns
                    // "".
                    if (devicenum == 1)
                    {
                        object originalCon = NETUtilObj.GetType().InvokeMember("Encode",
                                            BindingFlags.InvokeMethod, null, NETUtilObj, new object[]
                                            {
                                                strData,
                                    65001	//UTF-8		
                            }
                                    );

                        object oEncryStr = NETUtilObj.GetType().InvokeMember("EnvelopedDataEncrypt",
                                            BindingFlags.InvokeMethod, null, NETUtilObj, new object[]
                                            {
                                                enCert,
                                                originalCon
                            }
                                    );

                        rtn1 = NETUtilObj.GetType().InvokeMember("Base64Encode",
                                            BindingFlags.InvokeMethod, null, NETUtilObj, new object[]
                                            {
                                                oEncryStr,
                                                1
                            }
                                    ).ToString();
                    }
                    else if (devicenum == 2)
                    {
                        // len is the text length after each "×" is expanded to two characters, so
                        // "a×b" gives "a**b" and len 4. It is passed with strData to
                        // EnvelopedEncryptMsg.
                        var len = strData.Replace("×", "**").Replace("/[^(\0-ÿ)]/g", "**").Length;
                        object recipientcsp = clientEncCerts[0];
                        rtn1 = recipientcsp.GetType().InvokeMember("EnvelopedEncryptMsg",
                                    BindingFlags.InvokeMethod, null, recipientcsp, new object[]
                                    {
                                        strData,
                                        len
                        }
                                ).ToString();
                    }
                    return rtn1;
				}
				catch (Exception ex)
				{
                    ShowLog("NETCA读Key加密异常：" + ex.Message + Environment.NewLine + "NETCA错误堆栈为：" + ex.StackTrace);
					return "";
				}
			}
			return rtn;
		}
		/// <summary>
		/// Decrypts base64 enveloped data with the device's encryption key. Kind 1 selects the key
		/// through a certificate Select call and then uses the library's envelope functions. Kind 2
		/// rebuilds the certificate lists and calls the control's EnvelopedDecryptMsg. Any failure,
		/// or for kind 2 an empty filtered collection, returns "".
		/// </summary>
		public override string GetDecryptSK(string strData)
		{
			try
			{
				string rtn = "";
                if (devicenum == 1)
                {
                    object bEncryData = NETUtilObj.GetType().InvokeMember("Base64Decode",
                                        BindingFlags.InvokeMethod, null, NETUtilObj, new object[]
                                        {
													strData,
													1					
										}
                                    );

                    object privateKeycsp = NETUtilObj.GetType().InvokeMember("CreateCertificateObject",
                                        BindingFlags.InvokeMethod, null, NETUtilObj, null
                                    );
                    // par1 and filter are the same option string and filter expression as in the
                    // generated funDecryptData script, so server and browser select the key
                    // identically.
                    string par1 = "{\"UIFlag\":\"default\", \"Type\":\"encrypt\" , \"Method\":\"device\", \"Value\":\"any\"}";
                    string filter = "CertType='Encrypt'&&(IssuerCN~'NETCA')";
                    privateKeycsp.GetType().InvokeMember("Select",
                        BindingFlags.InvokeMethod, null, privateKeycsp, new object[]
                        {
                                        par1,
                                        filter
            }
                    );

                    // Sets the decrypt certificate on the utility object itself, so this call must
                    // come before EnvelopedDataDecrypt on the same object.
                    object rv = NETUtilObj.GetType().InvokeMember("EnvelopedDataSetDecryptCert",
                        BindingFlags.InvokeMethod, null, NETUtilObj, new object[]
                        {
                                        privateKeycsp
                        }
                    );

                    object oContent = NETUtilObj.GetType().InvokeMember("EnvelopedDataDecrypt",
                                BindingFlags.InvokeMethod, null, NETUtilObj, new object[]
                                {
                                        bEncryData

						}
                            );

                    // Decodes the recovered bytes with code page 65001, which reverses the
                    // encoding GetEncryptSK applies before enveloping.
                    rtn = NETUtilObj.GetType().InvokeMember("Decode",
                            BindingFlags.InvokeMethod, null, NETUtilObj, new object[]
                            {
                                        oContent,
                                        65001	//UTF-8					
                            }
                        ).ToString();
                }
                else if (devicenum == 2)
                {
                    createList();
                    DS20SignLib.Certificates certs3 = objectGFA.Certificates;
                    int certCount = certs3.Count;
                    if (certCount == 0)
                    {
                        return "";
                    }
                    else
                    {
                        clientSignCerts.Clear();
                        clientEncCerts.Clear();
                        for (int i = 0; i < certCount; i++)
                        {
                            object cert = certs3[i];
                            object att = cert.GetType().InvokeMember("KeySpec", BindingFlags.GetProperty, null, cert, null);
                            if (att != null && att.ToString().Equals("2"))
                            {
                                clientSignCerts.Add(certs3[i]);
                            }
                            else
                            {
                                clientEncCerts.Add(certs3[i]);
                            }
                        }
                    }
                    // The first encryption certificate must exist, or indexing throws and the
                    // method returns "". The decryption itself goes through objectGFA.
                    object cert1 = clientEncCerts[0];
                    // Computes len the same way as the kind-2 branch of GetEncryptSK, with each
                    // "×" counted as two characters.
                    var len = strData.Replace("×", "**").Replace("/[^(\0-ÿ)]/g", "**").Length;
                    rtn = objectGFA.EnvelopedDecryptMsg(strData, len).ToString();
                }
                return rtn;

            }
			catch (Exception ex)
			{
                ShowLog("NETCA数据解密异常：" + ex.Message + Environment.NewLine + "NETCA错误堆栈为：" + ex.StackTrace);
                return "";
			}
		}
		/// <summary>
		/// Builds the page script: shared variables and helpers, then EpCaObj.prototype methods
		/// that branch on the script's device variable. Each method runs a cryptoUtilObj body (kind
		/// 1) or a DtsSign/DJAx body (kind 2). Only InitClientCert and CheckPin set device, so one
		/// of them must run before the other methods. $$, ThrowEx and EpCaObj are referenced here
		/// but not defined in this script.
		/// </summary>
		public override StringBuilder EpClientJS()
		{
			StringBuilder buildJS = new StringBuilder();
            // NETLicenseKey from appSettings is embedded in the kind-1 QianZhangInfo body. A
            // missing or empty setting falls back to the fixed text below.
            string licenseKey = ConfigurationManager.AppSettings["NETLicenseKey"];
            if (string.IsNullOrEmpty(licenseKey))
            {
                licenseKey = @"YOUR_NET_LICENSE_KEY";

            }
            buildJS.AppendLine("var signCert = null; var enCert = null; var sigfilter = \"InValidity='True'&&CertType='Signature'&&(IssuerCN~'NETCA')\"; var encfilter = \"InValidity='True'&&CertType='Encrypt'&&(IssuerCN~'NETCA')\";var requestIdIndex = 0;");
			// Kind-1 init body: runs the PIN-cache check and clears the cached certificates. Each
			// kind-1 getter then fetches its own certificate with GetUserCert.
			string script = " ischeckpin();signCert = null;enCert = null;return true;";
            string funGetSN = "var signCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter); var rtn = signCert.SerialNumber;$$('[PID]SN').value=rtn; return rtn;";
			string funGetCN = "var signCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter);var rtn = signCert.SubjectCN; $$('[PID]CN').value=rtn;return rtn;";
			string funGetSigCert = "var signCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter); var rtn = signCert.Encode(3);$$('[PID]PublicKey').value=rtn;  return rtn; ";
			string funGetEncCert = "var enCert = $$('cryptoUtilObj').GetUserCert(1, encfilter);var rtn = enCert.Encode(3); $$('[PID]EPublicKey').value=rtn; return rtn;";
			// Reads the serial of device 1 and drops the last seven characters when '::NETCA'
			// appears after position 0. This matches the server-side trimming in GetDeviceNum.
			string funGetDevSN = "var rtn =''; var deviceSet = $$('cryptoUtilObj').CreateDeviceSetObject(); deviceSet.GetAllDevice(-1, 0);if (deviceSet.Count > 0) { var deviceObj = deviceSet.Item(1);rtn = deviceObj.SerialNumber;} if(rtn.indexOf('::NETCA')>0){rtn = rtn.substr(0,rtn.length-7);} $$('[PID]DeviceNum').value=rtn;return rtn;";
			string funGetKeyID = "var cert = $$('cryptoUtilObj').GetUserCert(1, encfilter);var oidValue = cert.GetExtension('2.5.29.14');var rtn = $$('cryptoUtilObj').BinaryToHex(oidValue, false).substr(4); $$('[PID]CK').value=rtn;return rtn;";
			string funGetSign = " var rtn = $$('EpAx').ReadImgData(0,'" + licenseKey + "');$$('[PID]QZ').value=rtn; return rtn;";
			// Reformats a 14-character GetStringInfo(31) value, so "12345678901234" becomes
			// "1234-56-78 90:12:34". The server's GetCertValidDate keeps only the date part.
			string funGetValid = "var oCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter);var endTime = oCert.GetStringInfo(31); var certInfo = endTime.substring(0, 4); certInfo += '-'; certInfo += endTime.substring(4, 6);certInfo += '-'; certInfo += endTime.substring(6, 8);certInfo += ' '; certInfo += endTime.substring(8, 10);certInfo += ':'; certInfo += endTime.substring(10, 12);certInfo += ':'; certInfo += endTime.substring(12, 14); var rtn = certInfo; $$('[PID]YXQ').value=rtn; return rtn;";
			// Uses the same algorithm choice, UTF-8 encoding, attached signing and base64 flag as
			// the kind-1 branch of SignData, so the server can verify signatures made in the
			// browser.
			string funSignData = "ischeckpin();$$('[PID]OrgData').value=OrgData;var signCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter); var signDataObj = $$('cryptoUtilObj').CreateSignedDataObject(); var publicAlgo = signCert.PublicKeyAlgorithm; var signAlgo = 0; if (publicAlgo == 1) { signAlgo = 4; }else{ signAlgo = 25; }var utf8Content = $$('cryptoUtilObj').Encode(OrgData, 65001);var rv = signDataObj.SetSignCertificate(signCert,'', true);signDataObj.Detached = 0;rv =signDataObj.SetSignAlgorithm(1, signAlgo);var signContent = signDataObj.Sign(utf8Content, 1);var rtn = $$('cryptoUtilObj').Base64Encode(signContent, 0);$$('[PID]DS').value=rtn; return rtn;";
			string funVerifyData = "var oData = $$('cryptoUtilObj').Encode(OrgData, 65001);var signValue= $$('cryptoUtilObj').Base64Decode(SinInfo, 0);var signDataObj=$$('cryptoUtilObj').CreateSignedDataObject();var rv =signDataObj.SetVerifyValidity(false);var isDetach =signDataObj.IsDetachedSign(signValue);var ret=false; if(isDetach==true){ret= signDataObj.DetachedVerify(oData,signValue,false);}else{var clear = signDataObj.Verify(signValue,false);ret=$$('cryptoUtilObj').ByteArrayCompare(oData,clear);}return ret";
			string funEncryptData = "var enCert = $$('cryptoUtilObj').GetUserCert(1, encfilter);var oData = $$('cryptoUtilObj').Encode(OrgData, 65001);var oEncryStr = $$('cryptoUtilObj').EnvelopedDataEncrypt(enCert, oData);var result = $$('cryptoUtilObj').Base64Encode(oEncryStr, 1); return result;";
			string funDecryptData = "ischeckpin();var oData = $$('cryptoUtilObj').Base64Decode(JiaMiData, 1); var cert = $$('cryptoUtilObj').CreateCertificateObject(); var par1 = '{\"UIFlag\":\"default\", \"Type\":\"encrypt\" , \"Method\":\"device\", \"Value\":\"any\"}'; var certfilter =\"CertType='Encrypt'&&(IssuerCN~'NETCA')\"; cert.Select(par1, certfilter); var rv = $$('cryptoUtilObj').EnvelopedDataSetDecryptCert(cert); var oContent = $$('cryptoUtilObj').EnvelopedDataDecrypt(oData); var strContent = $$('cryptoUtilObj').Decode(oContent, 65001); return strContent;";
            string funSignCertBfjg = "var signCert = $$('cryptoUtilObj').GetUserCert(2, sigfilter); var rtn = signCert.issuer; return rtn;";
            // Returns 0 when no device is present; otherwise returns VerifyPwd's result for device
            // 1.
            string funCheckPin = "ischeckpin();var rtn=0;var deviceSet=$$('cryptoUtilObj').CreateDeviceSetObject();deviceSet.GetAllDevice(-1,0);if(deviceSet.Count==0){return rtn;}var deviceObj=deviceSet.Item(1);rtn=deviceObj.VerifyPwd(pwd);return rtn;";

            buildJS.AppendLine("var clientCerts; var clientSignCerts = new Array(); var clientEncCerts = new Array();var varIssuerDn;var varSubjectDn;var varSn;");
			// Pads month, day, hour, minute and second to two digits. For example, month 3, day 5
			// and 9:07:02 give "-03-05 09:07:02" after the year.
			buildJS.AppendLine("function formatDate(v) {{v = new Date(v); if (v instanceof Date) {var y = v.getFullYear();var m = v.getMonth() + 1;if(m < 10)m = '0' + m;}var d = v.getDate();if(d < 10){d = '0' + d ;}var h = v.getHours();if(h < 10){h = '0' + h ;}var minute = v.getMinutes();if(minute < 10){minute = '0' + minute ;}var second = v.getSeconds();if(second < 10){second = '0' + second ;}return y + '-' + m + '-' + d+ ' ' + h+ ':' + minute+ ':' + second;}return '';}");
			// Splits the filtered certificates by KeySpec 2, as the server's CertInit does.
			// DuseEncode and DuseDncode call it before each use of clientEncCerts[0].
			buildJS.AppendLine("function CertInit(){DN(); clientCerts = $$('DtsSign').Certificates; var certCount = clientCerts.Count;if(certCount == 0){}else {for (var i = 0; i < certCount; i++){ if(clientCerts(i).KeySpec==2) clientSignCerts.push(clientCerts(i)); else clientEncCerts.push(clientCerts(i));}}}");
			buildJS.AppendLine("function SetFilters(varIssuerDn, varSubjectDn, varSn) {var certFilter = $$('DtsSign').Filter;certFilter.Clear();if (varIssuerDn != null) {certFilter.Issuer = varIssuerDn;}if(varSubjectDn != null) {certFilter.subject = varSubjectDn;}if (varSn != null) {certFilter.SerialNumber = varSn;}}");
			buildJS.AppendLine("function Issuer(dnCfg) {var strDn = dnCfg.split(',');var issuerDN = '';for(var i = strDn.length - 1; i >= 0; i--){issuerDN += strDn[i] + ',';}issuerDN = issuerDN.substring(0, issuerDN.length - 1);SetFilters(issuerDN,'', '');}");
			// Script DN applies all three issuer filters in turn and keeps the last one. The
			// server's createList instead stops at the first filter that finds certificates.
			buildJS.AppendLine("function DN(){var issuerDN = 'CN=Demo_RSASign, E=demo@ec.com.cn, OU=CIECC, O=GFA, S=BEIJING, C=CN';Issuer(issuerDN);var certs = $$('DtsSign').Certificates;var issuerDN = 'CN=ROOT CERTIFICATE FOR GFA TRUST NETWORK,OU=GFA TRUST NETWORK, O=CIECC, L=BETDA, S=BEIJING, C=CN';Issuer(issuerDN);certs = $$('DtsSign').Certificates;var issuerDN = 'C=CN, S=BEIJING, L=BETDA, O=CIECC, OU=GFA TRUST NETWORK, CN=ROOT CERTIFICATE FOR GFA TRUST NETWORK';Issuer(issuerDN);certs = $$('DtsSign').Certificates;}");

			string funCertInit = "DN(); clientCerts = $$('DtsSign').Certificates; var certCount = clientCerts.Count;if(certCount == 0) return false; else {for (var i = 0; i < certCount; i++){ if(clientCerts(i).KeySpec==2) clientSignCerts.push(clientCerts(i)); else clientEncCerts.push(clientCerts(i));}return true;}";
			string DuSename = "var rtn = clientSignCerts[0].SerialNumber; $$('[PID]SN').value=rtn; return rtn; ";
			string DuSeCN = "var rtn = clientSignCerts[0].CommonName;$$('[PID]CN').value=rtn; return rtn;";
			string DuSeSign = "var rtn = clientSignCerts[0].GetEncodedCert();$$('[PID]PublicKey').value=rtn; return rtn;";
			string DuSeEncode = "var rtn =  clientEncCerts[0].GetEncodedCert();$$('[PID]EPublicKey').value=rtn; return rtn;";
			// Strips two leading ASCII letters from the key serial, so "AB1234" becomes "1234".
			// This matches the kind-2 trimming in GetDeviceNum.
			string DuSeDNum = "var rtn = $$('DJAx').GetValue('GET_KEY_SERIALNUMBER'); var rtn1 = ''; if(rtn.match(/^([a-z]|[A-Z]){2}/)!=null){ rtn1 = rtn.substring(2);}else{ rtn1 = rtn;} $$('[PID]DeviceNum').value=rtn1; return rtn1;";
			string DuSeCK = "var rtn= ''; $$('[PID]CK').value=rtn; return rtn;";
			string DuSeQianZhang = "var rtn=  $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',0,'gif',0,'');$$('[PID]QZ').value=rtn; return rtn;";
			string DuSeYouXiaoQi = "var rtn= formatDate(clientSignCerts[0].ValidTo);$$('[PID]YXQ').value=rtn; return rtn;";
			string DuSeSigData = "$$('[PID]OrgData').value=OrgData; var rtn= clientSignCerts[0].SignMessage(OrgData);$$('[PID]DS').value=rtn; return rtn;";
			// Reports valid only when VerifyMsg returns a signer whose encoded form, with all
			// whitespace removed, equals the supplied certificate text with its whitespace
			// removed.
			string DuseVerify = "var signcert = $$('DtsSign').VerifyMsg(SinInfo, 0,OrgData); if(signcert==null) return false; var c = typeof(signcert)=='string' ? signcert : signcert.GetEncodedCert(); return c.replace(/\\s/g,'')==SingCerInfo.replace(/\\s/g,'');";
			string DuseEncode = "CertInit(); var cert = clientEncCerts[0]; return cert.EnvelopedEncryptMsg(OrgData,OrgData.length);";
			string DuseDncode = "CertInit(); var cert = clientEncCerts[0]; var rtn = $$('DtsSign').EnvelopedDecryptMsg(JiaMiData,JiaMiData.length); if(rtn=='') alert('解密失败！！'); return rtn;";
            string funGetCertBfi = "return clientSignCerts[0].Issuer;";
            // Runs the same three checks as TELNOTORCheckUserPin, in the same order. It succeeds
            // when CheckUserPin returns 1 or either VerifyPin returns 0.
            string funDuseJYPWD = "var rtn = $$('iWebOA').CheckUserPin(12, pwd, 'Linguo Cryptographic For GuoFuAn Provider'); if(rtn==1){return 1;} var rtn1 = $$('DtsSign').VerifyPin('zfpkcs11.dll',pwd);if(rtn1==0){return 1;} var rtn2 = $$('DtsSign').VerifyPin('GFACSP11.dll',pwd);if(rtn2==0){return 1;} return 0;";
			
			buildJS.AppendLine("var net_dev = ''; var telnotor_dev = '';var device = 0;");
			// Browser-side twin of deviceNum: it gives 1 when any device is enumerated and 2
			// otherwise. It has no exception fallback, so the caller's catch handles failures.
			buildJS.AppendLine("function deviceNum() { net_dev = $$('cryptoUtilObj').CreateDeviceSetObject();net_dev.GetAllDevice( - 1, 0);if (net_dev.Count > 0) { return 1;} else{return 2;} }");
			// Calls MonitorDevice and ignores only the error number shown. Any other failure
			// becomes a ThrowEx.
			buildJS.AppendLine("function ischeckpin() {try {$$('cryptoUtilObj').MonitorDevice(); }catch (ex) { if (ex.number != -2147044358) {ThrowEx('密码缓存机制异常!');}}}");
			buildJS.AppendLine("var signCert = null; var enCert = null; var sigfilter = \"InValidity='True'&&CertType='Signature'&&(IssuerCN~'NETCA')\"; var encfilter = \"InValidity='True'&&CertType='Encrypt'&&(IssuerCN~'NETCA')\";var requestIdIndex = 0;");

			// Decides device for the page and runs the matching init body. For kind 2, the body's
			// own return true or false ends the function before the trailing return true.
			buildJS.AppendLine("EpCaObj.prototype.InitClientCert = function () {try{ device = deviceNum(); if(device == 1){" + script + "}else if(device == 2){" + funCertInit + "} return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
			buildJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function (){ try{if(device == 1){" + funGetSN + "}else if(device == 2){" + DuSename + "}}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');} }");
			buildJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ if(device == 1){" + funGetCN + "}else if(device == 2){" + DuSeCN + "}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');} }");
			buildJS.AppendLine("EpCaObj.prototype.SignCert = function () { try{ if(device == 1){" + funGetSigCert + "}else if(device == 2){" + DuSeSign + "}}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');} }");
			buildJS.AppendLine("EpCaObj.prototype.EncCert = function (){ try{ if(device == 1){" + funGetEncCert + "}else if(device == 2){" + DuSeEncode + "}}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}  }");
			buildJS.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ if(device == 1){" + funGetDevSN + "}else if(device == 2){" + DuSeDNum + "}}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');} }");
			buildJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ if(device == 1){" + funGetKeyID + "}else if(device == 2){" + DuSeCK + "}} catch (ex) {ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!'); } }");
			buildJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ if(device == 1){" + funGetSign + "}else if(device == 2){" + DuSeQianZhang + "}}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
			buildJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ if(device == 1){" + funGetValid + "}else if(device == 2){" + DuSeYouXiaoQi + "}}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
			buildJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ if(device == 1){" + funSignData + "}else if(device == 2){" + DuSeSigData+ "}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');} }");
			buildJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(device == 1){" + funVerifyData+ "}else if(device == 2){" + DuseVerify+ "}}catch(ex){ ThrowEx('数据验签出现异常!'); } }");
			buildJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ if(device == 1){" + funEncryptData + "}else if(device == 2){" + DuseEncode+ "}} catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); } }");
			buildJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ if(device == 1){" + funDecryptData + "}else if(device == 2){" + DuseDncode + "}} catch (ex) { ThrowEx('解密过程出现异常，可能的原因：' + ex.description); } }");
            buildJS.AppendLine("EpCaObj.prototype.Bfjg = function () {try{ if(device == 1){" + funSignCertBfjg + "}else if(device == 2){" + funGetCertBfi + "}} catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Re-detects the device before choosing the PIN body, so CheckPin works even if
            // InitClientCert has not run.
            buildJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {try{ device = deviceNum();if(device == 1){" + funCheckPin + "}else if(device == 2){" + funDuseJYPWD + "}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return buildJS;
		}

		/// <summary>
		/// Emits one script tag rooted at the application path: "/" stays "/" and "/app" becomes
		/// "/app/" before the script file name is appended. It needs a current HTTP request.
		/// </summary>
		public override StringBuilder EpClientJS4JS()
		{
			StringBuilder buildJS = new StringBuilder();
			string strRootPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            buildJS.AppendLine("<script type=\"text/javascript\" src=\"" + strRootPath + "JavaScript/NetcaPDFReader.js\"></script>");	
			return buildJS;
		}
		/// <summary>
		/// Emits hidden object tags whose ids are the names the generated script looks up, such as
		/// DtsSign, DJAx, cryptoUtilObj and EpAx. Changing an id means changing the script strings
		/// to match.
		/// </summary>
		public override StringBuilder EpClientObj()
		{
			StringBuilder buildObj = new StringBuilder();
			buildObj.AppendLine("<object classid='clsid:717F80ED-822C-4490-8F4D-9E8981277B17' width='0' height='0' id='DtsSign' ></object>");
			buildObj.AppendLine("<object classid='clsid:EC31B0F3-9A21-4859-ABA9-11A35EFE6379' height='0' width='0' id='DJAx'></object>");
			buildObj.AppendLine("<object classid='CLSID:FD4D8357-45B2-4321-B4B9-E722E98549ED' height='0' width='0' id='cryptoUtilObj'></object>");
			buildObj.AppendLine("<object classid='clsid:16650C25-F55E-40E7-9786-CFF7727509D8' width='0' height='0' id='pObj' ></object>");
			buildObj.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
			buildObj.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
			return buildObj;
		}
		public override string EpClientAxdName()
		{
			return "";
		}
		/// <summary>
		/// Returns a fixed string code that does not depend on devicenum.
		/// </summary>
		public override string ZhengShuType()
		{
			return "2";
		}
        
        /// <summary>
        /// Returns 1 when device 1 accepts the password and 0 when it rejects it. It returns 2 when
        /// no device is found or the library throws. Errors from MonitorDevice(3) are swallowed, so
        /// a failed monitor call still lets the password check run.
        /// </summary>
        public int NETCheckUserPin(string strPwd)
        {
            Utilities NetcaUtil = new Utilities();
            DeviceSet NetcaDevSet = NetcaUtil.CreateDeviceSetObject();
            try
            {
                try
                {
                    NetcaUtil.MonitorDevice(3);
                }
                catch (Exception)
                {
                }
                NetcaDevSet.GetAllDevice(-1, 0);
                if (NetcaDevSet.Count == 0)
                {
                    throw new Exception("读取设备失败！");
                }
                // The device collection is indexed from 1 here, as the script's Item(1) is.
                if (NetcaDevSet[1].VerifyPwd(strPwd, 1) == true)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "NETCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "NETCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                NetcaDevSet = null;
                NetcaUtil = null;
            }
        }

        /// <summary>
        /// Uses the same 1/0/2 codes as NETCheckUserPin. The ActiveX control is initialised inside
        /// a hidden Form's Controls before its methods are called. Three checks run in order and
        /// the first success wins. The finally block closes the form and disposes the control even
        /// after an early return.
        /// </summary>
        public int TELNOTORCheckUserPin(string strPwd)
        {
            AxDocEdit docEdit = null;
            Form tempForm = null;
            DS20SignCtlClass objGFA = null;
            try
            {
                docEdit = new AxDocEdit();
                tempForm = new Form();
                ((ISupportInitialize)(docEdit)).BeginInit();
                tempForm.Controls.Add(docEdit);
                ((ISupportInitialize)(docEdit)).EndInit();
                // These are the same level number and provider string that the script's
                // funDuseJYPWD passes to CheckUserPin.
                if (docEdit.CheckUserPin(12, strPwd, "Linguo Cryptographic For GuoFuAn Provider") == 1)
                {
                    return 1;
                }

                objGFA = new DS20SignLib.DS20SignCtlClass();
                if(objGFA.VerifyPin("zfpkcs11.dll", strPwd)==0)
                {
                    return 1;
                }
                if (objGFA.VerifyPin("GFACSP11.dll", strPwd) == 0)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "NETCA密码校验异常：" + ex.Message + Environment.NewLine + "NETCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                if (tempForm != null)
                {
                    tempForm.Close();
                }
                objGFA = null;
                if (docEdit != null)
                {
                    docEdit.Dispose();
                }
            }
        }

        /// <summary>
        /// Re-detects the device kind, overwriting devicenum, then delegates to the matching
        /// helper. It returns 0 if neither kind is selected. The catch rethrows unchanged, but both
        /// helpers already turn their own exceptions into 2.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                devicenum = deviceNum(); 
                int rtn = 0;
                if (devicenum == 1)
                {
                    rtn = NETCheckUserPin(strPwd);
                }
                else if (devicenum == 2)
                {
                    rtn = TELNOTORCheckUserPin(strPwd);
                }
                return rtn;
            }
            catch (Exception)
            {
                throw;
            }
        }

		/// <summary>
		/// Re-detects the kind, updating devicenum, and returns the device serial, or "" on any
		/// failure.
		/// </summary>
		public override string GetDeviceNum()
		{
			
			try
			{
                devicenum = deviceNum();
                string rtn1 = "";
                if (devicenum == 1)
                {
					string rtn = "";
					// Concatenates the text of every element that is not null and skips null ones.
					// A null list returns "" at once.
					ArrayList sn = NetcaPKI.getKeySerial();
					if(sn!=null)
					{
						foreach (Object item in sn)
						{
							rtn += (item != null ? item.ToString() : null);
						}
					}
					else
					{
						return "";
					}
					// Removes the seven-character "::NETCA" suffix, so "ABC123::NETCA" becomes
					// "ABC123".
					if(rtn.EndsWith("::NETCA"))
					{
						rtn = rtn.Substring(0, (rtn.Length - 7));
					}
					rtn1 = rtn;
				}
				else if (devicenum == 2)
				{
                    // Hosts the ActiveX control in a temporary Form so it can be initialised
                    // before GetValue is called.
                    AxHWNJPOSTILLib.AxHWNJPostil hwNJ = null;
                        hwNJ = new AxHWNJPOSTILLib.AxHWNJPostil();
                        ((System.ComponentModel.ISupportInitialize)(hwNJ)).BeginInit();
                        Form tempForm = new Form();
                        tempForm.Controls.Add(hwNJ);
                        ((System.ComponentModel.ISupportInitialize)(hwNJ)).EndInit();
                        string rtn = hwNJ.GetValue("GET_KEY_SERIALNUMBER");
                        // Drops two leading ASCII letters, so "XY9876" becomes "9876". A value
                        // starting with a digit is kept as it is.
                        Regex reg = new Regex(@"^([a-z]|[A-Z]){2}");
                        if (reg.IsMatch(rtn))
                        {
                            rtn = rtn.Substring(2, (rtn.Length - 2));
                        }
                        hwNJ.Dispose();
                        if (rtn == null)
                        {
                            rtn = "";
                        }
                        rtn1 = rtn;
                }
                return rtn1;
			}
			catch(Exception ex) {
                WriteLog(CABase.LogLevel.Error, "NETCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "NETCA错误堆栈为：" + ex.StackTrace);
                return "";
			}
		}
        /// <summary>
        /// Returns the fixed value 1, whatever device kind is connected.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Builds a new dictionary on each call, holding three fixed sample strings (original data,
        /// a certificate and a signature value) under the Chinese keys shown.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>()
            {
                {"数据原文","MQ==" },
                { "数据公钥","MIIDMjCCAtegAwIBAgILEP/Y4c//J+fkn4UwCgYIKoEcz1UBg3UwQzELMAkGA1UEBhMCQ04xJDAiBgNVBAoMG05FVENBIENlcnRpZmljYXRlIEF1dGhvcml0eTEOMAwGA1UEAwwFTkVUQ0EwHhcNMTcwOTE0MDkwNjUzWhcNMTgwOTE0MDkwNjUzWjBiMQswCQYDVQQGEwJDTjEQMA4GA1UECAwHSmlhbmdzdTEPMA0GA1UEBwwG6IuP5beeMQ8wDQYDVQQDDAblkajmtpsxHzAdBgkqhkiG9w0BCQEWEDYxNzg4NjM5NUBxcS5jb20wWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAAQl+bB6MMrr5CI8LU6yg+jaCMMRNQiqFTOXduK+fk4uiDGQi3XRsNXdIz5/pzy5AuvHEPPAMVLWv5BvQKBwUS9jo4IBkTCCAY0wHwYDVR0jBBgwFoAU8dT3Qw0CDaC9wFGkcHgEA/u5R0UwHQYDVR0OBBYEFO0rGakyFi7l0RM58oLrJO1F0L5BMFcGA1UdIARQME4wTAYKKwYBBAGBkkgBCjA+MDwGCCsGAQUFBwIBFjBodHRwOi8vd3d3LmNuY2EubmV0L2NzL2tub3dsZWRnZS93aGl0ZXBhcGVyL2Nwcy8wGwYDVR0RBBQwEoEQNjE3ODg2Mzk1QHFxLmNvbTA4BgNVHR8EMTAvMC2gK6AphidodHRwOi8vY3JsLmNuY2EubmV0L2NybC9ORVRDQS1TTTJDQS5jcmwwRQYIKwYBBQUHAQEEOTA3MDUGCCsGAQUFBzABhilodHRwOi8vb2NzcC5jbmNhLm5ldC9vY3NwY29uc29sZS9jaGVjay5kbzAMBgNVHRMBAf8EAjAAMA4GA1UdDwEB/wQEAwIGwDA2BgsrBgEEAYGSSAEMCwQnDCUxMDAwMUAwMDA2U0YxTXpJd05UZ3lNVGsyTlRBM01qTXdNamN5MAoGCCqBHM9VAYN1A0kAMEYCIQCY/l1e9pc2+8XPJOW67xPeEUuDTqToFsR01gTvWKRWrwIhAMTuH+69boD2OPdKaqp1xinCH0MJ843QUFzzNkgnohOr"},
                {"数据签名值","MIII8QYJKoZIhvcNAQcCoIII4jCCCN4CAQExDDAKBggqgRzPVQGDETATBgkqhkiG9w0BBwGgBgQETVE9PaCCB4gwggGzMIIBV6ADAgECAghp4v7AFwrGezAMBggqgRzPVQGDdQUAMC4xCzAJBgNVBAYTAkNOMQ4wDAYDVQQKDAVOUkNBQzEPMA0GA1UEAwwGUk9PVENBMB4XDTEyMDcxNDAzMTE1OVoXDTQyMDcwNzAzMTE1OVowLjELMAkGA1UEBhMCQ04xDjAMBgNVBAoMBU5SQ0FDMQ8wDQYDVQQDDAZST09UQ0EwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAAQw8JxrqmaBxyGxN/ZScF4v2u2nifD6K2TUrOuZueqjTmVTCTCVYr7g4iu0V0CqdFNXtD2/WG2S/jZOwi63N3Xbo10wWzAfBgNVHSMEGDAWgBRMMrGX2TMbxKYFwcbli2Jb8Jd2WDAMBgNVHRMEBTADAQH/MAsGA1UdDwQEAwIBBjAdBgNVHQ4EFgQUTDKxl9kzG8SmBcHG5YtiW/CXdlgwDAYIKoEcz1UBg3UFAANIADBFAiAbVtIt45enegHwftvndb4Io4+XY+SeZYSr+UyG2fbkeQIhANocOBbFYW2cKsGMfXr9bcTOfv9T9WOjnEikOiJWGwvCMIIClzCCAjugAwIBAgIQZqGvi0uql2umXSAwhCm8jjAMBggqgRzPVQGDdQUAMC4xCzAJBgNVBAYTAkNOMQ4wDAYDVQQKDAVOUkNBQzEPMA0GA1UEAwwGUk9PVENBMB4XDTEzMDcyNzEwMjgyN1oXDTMzMDcyMjEwMjgyN1owQzELMAkGA1UEBhMCQ04xJDAiBgNVBAoMG05FVENBIENlcnRpZmljYXRlIEF1dGhvcml0eTEOMAwGA1UEAwwFTkVUQ0EwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAARRsd8Yum6kIsUFPCRUaHVmbEt3OglJpE6uM9bBB0diiKZPRdwblo6Oj4MWnefuueeA3yMC521zCkeukkqPN/S0o4IBIjCCAR4wHwYDVR0jBBgwFoAUTDKxl9kzG8SmBcHG5YtiW/CXdlgwDwYDVR0TAQH/BAUwAwEB/zCBugYDVR0fBIGyMIGvMEGgP6A9pDswOTELMAkGA1UEBhMCQ04xDjAMBgNVBAoMBU5SQ0FDMQwwCgYDVQQLDANBUkwxDDAKBgNVBAMMA2FybDAqoCigJoYkaHR0cDovL3d3dy5yb290Y2EuZ292LmNuL2FybC9hcmwuY3JsMD6gPKA6hjhsZGFwOi8vbGRhcC5yb290Y2EuZ292LmNuOjM4OS9DTj1hcmwsT1U9QVJMLE89TlJDQUMsQz1DTjAOBgNVHQ8BAf8EBAMCAQYwHQYDVR0OBBYEFPHU90MNAg2gvcBRpHB4BAP7uUdFMAwGCCqBHM9VAYN1BQADSAAwRQIgY2cfrI01PuFetNjHKiywS7c42sUcnmnnqfAGxHxoqUECIQDdCPY93Rc/sNjwAEejSU2PKpS6r4Xg8CmnCOSvetKatjCCAzIwggLXoAMCAQICCxD/2OHP/yfn5J+FMAoGCCqBHM9VAYN1MEMxCzAJBgNVBAYTAkNOMSQwIgYDVQQKDBtORVRDQSBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkxDjAMBgNVBAMMBU5FVENBMB4XDTE3MDkxNDA5MDY1M1oXDTE4MDkxNDA5MDY1M1owYjELMAkGA1UEBhMCQ04xEDAOBgNVBAgMB0ppYW5nc3UxDzANBgNVBAcMBuiLj+W3njEPMA0GA1UEAwwG5ZGo5rabMR8wHQYJKoZIhvcNAQkBFhA2MTc4ODYzOTVAcXEuY29tMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEJfmwejDK6+QiPC1OsoPo2gjDETUIqhUzl3bivn5OLogxkIt10bDV3SM+f6c8uQLrxxDzwDFS1r+Qb0CgcFEvY6OCAZEwggGNMB8GA1UdIwQYMBaAFPHU90MNAg2gvcBRpHB4BAP7uUdFMB0GA1UdDgQWBBTtKxmpMhYu5dETOfKC6yTtRdC+QTBXBgNVHSAEUDBOMEwGCisGAQQBgZJIAQowPjA8BggrBgEFBQcCARYwaHR0cDovL3d3dy5jbmNhLm5ldC9jcy9rbm93bGVkZ2Uvd2hpdGVwYXBlci9jcHMvMBsGA1UdEQQUMBKBEDYxNzg4NjM5NUBxcS5jb20wOAYDVR0fBDEwLzAtoCugKYYnaHR0cDovL2NybC5jbmNhLm5ldC9jcmwvTkVUQ0EtU00yQ0EuY3JsMEUGCCsGAQUFBwEBBDkwNzA1BggrBgEFBQcwAYYpaHR0cDovL29jc3AuY25jYS5uZXQvb2NzcGNvbnNvbGUvY2hlY2suZG8wDAYDVR0TAQH/BAIwADAOBgNVHQ8BAf8EBAMCBsAwNgYLKwYBBAGBkkgBDAsEJwwlMTAwMDFAMDAwNlNGMU16SXdOVGd5TVRrMk5UQTNNak13TWpjeTAKBggqgRzPVQGDdQNJADBGAiEAmP5dXvaXNvvFzyTluu8T3hFLg06k6BbEdNYE71ikVq8CIQDE7h/uvW6A9jj3SmqqdcYpwh9DCfON0FBc8zZIJ6ITqzGCASgwggEkAgEBMFIwQzELMAkGA1UEBhMCQ04xJDAiBgNVBAoMG05FVENBIENlcnRpZmljYXRlIEF1dGhvcml0eTEOMAwGA1UEAwwFTkVUQ0ECCxD/2OHP/yfn5J+FMAoGCCqBHM9VAYMRoGkwGAYJKoZIhvcNAQkDMQsGCSqGSIb3DQEHATAcBgkqhkiG9w0BCQUxDxcNMTcxMTE1MDkxMTUzWjAvBgkqhkiG9w0BCQQxIgQgVtkU3OTXlBXfHfnyCQ8131Aq1SCDWigy2161WzdmobgwCgYIKoEcz1UBg3UESDBGAiEA1UGYKLH8+0ervmDojRhR7kDx5YNcKI6geXQGFb8XJMkCIQCN32q5vD3RDbWiIVVQh0SqOQjLM72Ajlq14PwwJqhc3A=="}
            };
        }
    }
}
