/*
 * Wraps two certificate back ends behind the CaBase provider API and switches between them on
 * certtype: 1 uses a CertificateCollectionX and the CertificateX objects it loads, 2 drives the
 * m_hencent COM object through late-bound InvokeMember calls. CAInit creates the COM objects and
 * registers the issuer chain. CertInit then classifies the medium through initType, loads
 * certificates and sets the issuer flags that CheckCert reads later. The certificate getters
 * branch on certtype, and GetSealInfo gathers seal images from several sources in a fixed fallback
 * order and returns them as a JSON array.
 */
using AxEpH5ToolLib;
using AxIWEBOALib;
using AxZJGGZYPDFSignatureLib;
using CaBase = NorvoBex.SELBEVEX.SELBEVEXImp;
using EpCertToolLib;
using NorvoBex;
using Org.BouncyCastle.Crypto.Digests;
using EpSignature.epsignature.utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using HSICCERTXLib;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Xml;

namespace Storage
{
	/// <summary>
	/// All state lives in instance fields that CertInit, GetSealInfo and SignData overwrite, so
	/// every call on one instance works with whichever certificate was loaded last.
	/// </summary>
	internal class CaSealProvider : CaBase
	{
		/// <summary>
		/// Back-end selector: 1 reads from m_cert and m_cert_jm, 2 from m_hencent, and the getters
		/// return an empty string for any other value. initType only ever produces 1 or 2.
		/// </summary>
		private int certtype;

		/// <summary>
		/// Holds the GetProductInfo result for back end 2; CertInit and GetSealInfo treat an empty
		/// value as "no certificate present" and fail.
		/// </summary>
		private string SignMsg;

		/// <summary>
		/// COM object created from a CLSID with Activator.CreateInstance. Every call on it goes
		/// through reflection, so a misspelt member name fails only at run time, as an exception
		/// caught by the calling method.
		/// </summary>
		private object m_hencent;

		/// <summary>
		/// Signing certificate picked by LoadSignCertificate with key-usage filter 32; the getters
		/// reload it when it is null.
		/// </summary>
		private CertificateX m_cert;

		/// <summary>
		/// Encryption certificate picked by LoadEncryptCertificate with key-usage filter 16; each
		/// method that uses it reloads it first.
		/// </summary>
		private CertificateX m_cert_jm;

		/// <summary>
		/// Shared by both loaders, which overwrite each other's filter properties on every load; it
		/// also turns Base64 certificate text into CertificateX objects for verification and
		/// encryption.
		/// </summary>
		private CertificateCollectionX m_cert_coll;

		/// <summary>
		/// Parts of CertInit's certIssuerInfo split on '@'. CheckCert and the two status checks
		/// search these parts for a wallet id or a status string, and the array keeps its previous
		/// value when CertInit gets an empty argument.
		/// </summary>
		private string[] certChainArr;

		private string m_extInfo;

		/// <summary>
		/// Issuer flags from here down to IsQSTCA are set by CertInit and read by CheckCert to pick
		/// its check; CertInit clears all of them before classifying.
		/// </summary>
		private bool IsBJCA;

		private bool IsACAUI;

		private bool UIPdfSign;

		private bool IsShangDingOk;

		/// <summary>
		/// Set by initType when the device serial starts with "91"; CheckCert tests it after IsBJCA
		/// and IsACAUI but before IsShangDingOk and IsQSTCA.
		/// </summary>
		private bool isHSM;

		private bool IsQSTCA;

		private Form objForm;

		private AxZJGGZYPDFPlugInCtrl pdfPluginCtrl;

		private string[] m_sealArgs;

		/// <summary>
		/// Starts on back end 1 with two empty chain parts, so certChainArr is never null even
		/// before CertInit runs.
		/// </summary>
		public CaSealProvider()
		{
			this.certtype = 1;
			this.SignMsg = "";
			this.certChainArr = new string[]
			{
				"",
				""
			};
			this.m_extInfo = "";
			this.m_sealArgs = new string[]
			{
				"",
				""
			};
		}

		public override int CAType()
		{
			return 412;
		}

		/// <summary>
		/// Returns a semicolon-separated issuer list from the NatoIssuer setting, or the built-in
		/// list when the setting is absent or empty. SignService and EpClientJS split it on ';' and
		/// wrap each part in a cert element.
		/// </summary>
		public override string GetIssuer()
		{
			string issuerList = ConfigurationManager.AppSettings["NatoIssuer"];
			if (string.IsNullOrEmpty(issuerList))
			{
				issuerList = "CN=SealCa@AlvorioSign;CN=ROOTCA@梆梆签名系统;CN=StateCA TEST CA;ekey;ZHCA;CN=驾照ROOT-CA@Test;CN=JGROOTCA@AlvorioSign;CN=驾照EPOINT;CN=ROOTCA@ESafeNet;CN=中金数据系统有限公司HNCA认证中心;O=安徽省商鼎电子签章服务平台@CA1;O=gcia@中国电信;O=WUXICA@GLOBALSIGN;O=JINGHUSGCA@北京金华飞腾信息技术有限公司;O=GLDCA@通科;O=BJJHCA@quovadis;O=TIANJINCA@GLOBALSIGN;O=WTCA@GTSI;O=NGFCA@长沙南工;O=QHCA@GLOBALSIGN;O=DKCA@北京邮电大学世纪信息技术有限公司;O=SXCA@东岭信安";
			}
			return issuerList;
		}

		/// <summary>
		/// Returns the EpIssuerSevName setting or a fixed default. The loaders use it as an issuer
		/// substring filter, and EpClientJS writes it into the page script.
		/// </summary>
		public string GetServerUrl()
		{
			string serverName = ConfigurationManager.AppSettings["EpIssuerSevName"];
			if (string.IsNullOrEmpty(serverName))
			{
				serverName = "Alvorio";
			}
			return serverName;
		}

		/// <summary>
		/// Fills m_cert from the shared collection: no match gives false, exactly one match is
		/// taken directly, and several matches open the collection's selection dialog. Any
		/// exception, including a null m_cert_coll, also gives false.
		/// </summary>
		public bool LoadSignCertificate()
		{
			bool result;
			try
			{
				// Quiet, the crypto interface and the provider module are set on each call because
				// LoadEncryptCertificate changes the same collection.
				this.m_cert_coll.Quiet = 1;
				this.m_cert_coll.CryptoInterface = 3;
				this.m_cert_coll.ProviderModuleName = "EpCertSecCtrlV9.L.dll";
				// Key-usage filter 32 selects the signing certificate; LoadEncryptCertificate uses
				// 16 on the same collection.
				this.m_cert_coll.CF_KeyUsage = 32;
				this.m_cert_coll.CF_Issuer_Contains = this.GetServerUrl();
				int certCount = this.m_cert_coll.Load();
				if (certCount == 0)
				{
					result = false;
				}
				else
				{
					if (certCount == 1)
					{
						this.m_cert = this.m_cert_coll.GetAt(0);
						this.m_cert.Quiet = 1;
					}
					else
					{
						// With several matching certificates the user chooses one, so calling this
						// repeatedly can show the dialog repeatedly.
						this.m_cert = this.m_cert_coll.SelectCertificateDialog();
						this.m_cert.Quiet = 1;
					}
					result = true;
				}
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Same flow as LoadSignCertificate but fills m_cert_jm. Because callers such as
		/// GetCertSKID and GetDecryptSK run it on every call, a user with several matching
		/// certificates can be asked to choose each time.
		/// </summary>
		public bool LoadEncryptCertificate()
		{
			bool result;
			try
			{
				this.m_cert_coll.Quiet = 1;
				this.m_cert_coll.CryptoInterface = 3;
				this.m_cert_coll.ProviderModuleName = "EpCertSecCtrlV9.L.dll";
				this.m_cert_coll.CF_KeyUsage = 16;
				this.m_cert_coll.CF_Issuer_Contains = this.GetServerUrl();
				int certCount = this.m_cert_coll.Load();
				if (certCount == 0)
				{
					result = false;
				}
				else
				{
					if (certCount == 1)
					{
						this.m_cert_jm = this.m_cert_coll.GetAt(0);
						this.m_cert_jm.Quiet = 1;
					}
					else
					{
						this.m_cert_jm = this.m_cert_coll.SelectCertificateDialog();
						this.m_cert_jm.Quiet = 1;
					}
					result = true;
				}
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// The type argument is not used. Returns 1 only when the COM object was created and
		/// SignService registered the issuer chain; a failure to create the COM object is logged
		/// and gives 0.
		/// </summary>
		public override int CAInit(int type)
		{
			int result;
			try
			{
				// A failure here is swallowed, leaving m_cert_coll null; later type-1 loads then
				// throw inside their own try blocks and report false.
				try
				{
					this.m_cert_coll = new CertificateCollectionXClass();
				}
				catch (Exception)
				{
				}
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid("566F6B37-314F-4221-AE90-251C5EE84B76"));
				this.m_hencent = Activator.CreateInstance(typeFromCLSID);
				// The chain must be registered on m_hencent before back end 2 can sign or verify,
				// which is why initialisation depends on SignService.
				if (this.SignService())
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
			}
			catch (Exception ex2)
			{
				this.WriteLog(CABase.LogLevel.Error, "给证书初始化:" + ex2.Message + Environment.NewLine + "堆栈:" + ex2.StackTrace);
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// True when CN matches either of two fixed patterns anywhere in the string, ignoring case;
		/// null gives false without calling Regex.
		/// </summary>
		public static bool MatchesIssuerPattern(string CN)
		{
			return CN != null && (Regex.IsMatch(CN, "LIANTONG OTCA", RegexOptions.IgnoreCase) || Regex.IsMatch(CN, "鑱斿挩CA", RegexOptions.IgnoreCase));
		}

		/// <summary>
		/// Classifies the medium. A device serial starting with "91" means HSM and type 1 without
		/// loading a certificate. Otherwise the signing certificate's issuer decides: the listed
		/// issuers or a MatchesIssuerPattern hit give 1, anything else (including a failed load)
		/// gives 2.
		/// </summary>
		private int initType()
		{
			int result;
			try
			{
				// Substring(0, 2) throws when the serial is shorter than two characters; that
				// exception, like a failure to read the device, is logged and ends in type 1.
				string devSnPrefix = new CertXClass().Alvorio_GetDevSN(0).ToString().Substring(0, 2);
				string hsmPrefix = "91";
				if (devSnPrefix == hsmPrefix)
				{
					this.isHSM = true;
					result = 1;
				}
				else
				{
					this.isHSM = false;
					if (this.LoadSignCertificate())
					{
						if (this.m_cert.Issuer == "CN=SealCa@AlvorioSign" || this.m_cert.Issuer == "" || this.m_cert.Issuer == "ekey" || this.m_cert.Issuer == "CN=JGROOTCA@AlvorioSign" || this.m_cert.Issuer == "CN=StateCA TEST CA" || CaSealProvider.MatchesIssuerPattern(this.m_cert.Issuer))
						{
							result = 1;
						}
						else
						{
							result = 2;
						}
					}
					else
					{
						result = 2;
					}
				}
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "获取介质串号:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
				result = 1;
			}
			return result;
		}

		/// <summary>
		/// Only drops references. Afterwards the type-1 getters reload through a null collection,
		/// fail inside their try blocks and return "" until CAInit runs again.
		/// </summary>
		public override void CAClose()
		{
			this.m_cert_coll = null;
			this.m_cert = null;
			this.m_cert_jm = null;
			this.m_hencent = null;
		}

		/// <summary>
		/// Registers the issuer chain with m_hencent and resets its signing state. The XML is
		/// &lt;ChainList&gt; with one &lt;cert&gt; per ';' part, each holding &lt;Content&gt; and
		/// &lt;CertType&gt;810&lt;/CertType&gt;; for example "A;B" yields two cert elements.
		/// </summary>
		private bool SignService()
		{
			bool result;
			try
			{
				string[] issuers = this.GetIssuer().Split(new char[]
				{
					';'
				});
				XmlDocument chainXml = new XmlDocument();
				XmlElement chainListElement = chainXml.CreateElement("ChainList");
				chainXml.AppendChild(chainListElement);
				for (int i = 0; i < issuers.Length; i++)
				{
					XmlElement certElement = chainXml.CreateElement("cert");
					chainListElement.AppendChild(certElement);
					XmlElement contentElement = chainXml.CreateElement("Content");
					contentElement.InnerText = issuers[i];
					certElement.AppendChild(contentElement);
					XmlElement certTypeElement = chainXml.CreateElement("CertType");
					certTypeElement.InnerText = "810";
					certElement.AppendChild(certTypeElement);
				}
				// The XML is sent as Base64 of its GB2312 bytes. EpClientJS builds the same
				// payload for the browser control, so both must change together.
				byte[] chainXmlBytes = Encoding.GetEncoding("GB2312").GetBytes(chainXml.InnerXml.ToString());
				string chainXmlBase64 = Convert.ToBase64String(chainXmlBytes, 0, chainXmlBytes.Length);
				// ToString is called on each InvokeMember result, so a null return from either COM
				// call throws and makes the method return false.
				this.m_hencent.GetType().InvokeMember("SetChainCert", BindingFlags.InvokeMethod, null, this.m_hencent, new object[]
				{
					chainXmlBase64,
					0
				}).ToString();
				this.m_hencent.GetType().InvokeMember("SignDataReset", BindingFlags.InvokeMethod, null, this.m_hencent, new object[]
				{
					"1"
				}).ToString();
				// Clears the cached product info so CertInit and GetSealInfo read it again after
				// the reset.
				this.SignMsg = "";
				result = true;
			}
			catch (Exception ex)
			{
				this.ShowLog("签名服务:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Resets every flag, splits certIssuerInfo into certChainArr, then classifies the medium
		/// with initType. Type 1 needs both the signing and the encryption certificate to load.
		/// Type 2 needs non-empty product info. Returns 1 on success and 0 on failure or exception.
		/// </summary>
		public override int CertInit(int type, string certIssuerInfo, string CheckPath)
		{
			this.IsBJCA = false;
			this.IsACAUI = false;
			this.UIPdfSign = false;
			this.IsShangDingOk = false;
			// isHSM is cleared first so that it reflects only what initType finds during this
			// call.
			this.isHSM = false;
			this.IsQSTCA = false;
			int result;
			try
			{
				if (!string.IsNullOrEmpty(certIssuerInfo))
				{
					this.certChainArr = certIssuerInfo.Split(new char[]
					{
						'@'
					});
					ComFunction.ShowLog("读取到参数：" + certIssuerInfo);
				}
				else
				{
					ComFunction.ShowLog("没有配置参数");
				}
				this.certtype = this.initType();
				if (this.certtype == 1)
				{
					if (this.LoadSignCertificate() && this.LoadEncryptCertificate())
					{
						// For type 1 GetCertDN returns the signing certificate's issuer, so these
						// flags come from issuer substrings.
						string issuer = this.GetCertDN("");
						if (issuer.Contains("JM test Sub SM2 CA 1") || issuer.Contains("JM test Sub SM2 CA 1"))
						{
							this.IsACAUI = true;
						}
						else
						{
							this.IsACAUI = false;
						}
						if (issuer.Contains("CN=JGROOTCA@EPOINTSIGN"))
						{
							this.IsShangDingOk = true;
						}
						if (CaSealProvider.MatchesIssuerPattern(issuer))
						{
							this.IsQSTCA = true;
						}
						result = 1;
					}
					else
					{
						result = 0;
					}
				}
				else
				{
					if (this.certtype == 2)
					{
						// For type 2 an empty product-info string means no certificate could be
						// read, and the call returns 0.
						this.LoadProductInfo();
						if (this.SignMsg == "")
						{
							result = 0;
						}
						else
						{
							// IsBJCA makes CheckCert use the remote status check in
							// CheckCertBySeCertRc.
							if (this.GetCertDN("").Contains("IDENTITYID"))
							{
								this.IsBJCA = true;
							}
							else
							{
								this.IsBJCA = false;
							}
							result = 1;
						}
					}
					else
					{
						result = 1;
					}
				}
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "初始化:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Caches the COM product info in SignMsg; any failure, including a null return, leaves
		/// SignMsg empty, which callers treat as failure.
		/// </summary>
		private void LoadProductInfo()
		{
			try
			{
				this.SignMsg = this.m_hencent.GetType().InvokeMember("GetProductInfo", BindingFlags.InvokeMethod, null, this.m_hencent, null).ToString();
			}
			catch (Exception)
			{
				this.SignMsg = "";
			}
		}

		/// <summary>
		/// Type 1 returns the signing certificate's SerialNumber, reloading it when needed; type 2
		/// asks the COM object for CertNO. Any error is logged and gives "".
		/// </summary>
		public override string GetCertSN()
		{
			try
			{
				string result = "";
				if (this.certtype == 1)
				{
					if (this.m_cert == null)
					{
						this.LoadSignCertificate();
					}
					result = this.m_cert.SerialNumber;
				}
				else
				{
					if (this.certtype == 2)
					{
						result = this.m_hencent.GetType().InvokeMember("CertNO", BindingFlags.InvokeMethod, null, this.m_hencent, null).ToString();
					}
				}
				return result;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "证书序列号:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Derives the unit name. Type 1 parses the signing certificate content and uses either the
		/// second '@' part of the subject or the certificate's FriendlyName. Type 2 picks between
		/// CertIssueValue and CertDesText fields according to markers in the description. Any
		/// error, such as too few '@' parts, is logged and gives "".
		/// </summary>
		public override string GetCertUnitName()
		{
			try
			{
				string result = "";
				if (this.certtype == 1)
				{
					string unitName = "";
					// The certificate content string is handed to X509Certificate2 as UTF-8 bytes,
					// so its text form must be one that constructor accepts.
					byte[] cert_bytes = Encoding.UTF8.GetBytes(this.GetCertConext());
					X509Certificate2 x509Certificate = new X509Certificate2(cert_bytes);
					string subject = x509Certificate.Subject;
					if (!string.IsNullOrEmpty(subject))
					{
						if (x509Certificate.Issuer.ToUpper().Contains("NIST") || x509Certificate.Issuer.ToUpper().Contains("EPOINTSIGN") || x509Certificate.Issuer.ToUpper().Contains("CN=JGROOTCA@EPOINTSIGN"))
						{
							// For subject "CN=A@B" the split gives ["CN=A", "B"] and the unit is
							// "B"; a subject without '@' throws here and the method returns "".
							unitName = subject.Split(new char[]
							{
								'@'
							})[1];
						}
						else
						{
							if (this.m_cert == null)
							{
								this.LoadSignCertificate();
							}
							unitName = this.m_cert.FriendlyName;
							result = unitName;
						}
						result = unitName;
					}
				}
				else
				{
					if (this.certtype == 2)
					{
						string issueValue = this.m_hencent.GetType().InvokeMember("CertIssueValue", BindingFlags.InvokeMethod, null, this.m_hencent, null).ToString();
						string certDesc = this.m_hencent.GetType().InvokeMember("CertDesText", BindingFlags.InvokeMethod, null, this.m_hencent, null).ToString();
						// Descriptions containing "JM" take the third '@' part of CertIssueValue,
						// so at least three parts are required.
						if (certDesc.ToUpper().Contains("JM"))
						{
							result = issueValue.Split(new char[]
							{
								'@'
							})[2];
						}
						else
						{
							if (certDesc.ToUpper().Contains("IDENTITYID"))
							{
								if (certDesc.ToUpper().Contains("PROVINCIALDEPARTMENT"))
								{
									result = issueValue;
								}
								else
								{
									string productInfo = this.m_hencent.GetType().InvokeMember("GetProductInfo", BindingFlags.InvokeMethod, null, this.m_hencent, null).ToString();
									issueValue = this.m_hencent.GetType().InvokeMember("GetDNValue", BindingFlags.InvokeMethod, null, this.m_hencent, new object[]
									{
										productInfo,
										2
									}).ToString();
									// Keeps the text from the last "CN=" to the end, cuts it at
									// the first comma and drops the "CN=" prefix. For "C=X, O=Org,
									// CN=Name, OU=U" this gives "Name". A value without "CN="
									// makes Substring throw, which ends in "".
									string commonName = issueValue.Substring(issueValue.LastIndexOf("CN="), issueValue.Length - issueValue.LastIndexOf("CN="));
									commonName = commonName.Split(new char[]
									{
										','
									})[0];
									commonName = commonName.Substring(3, commonName.Length - 3);
									// The upper-cased description is passed as the issuer so
									// ShangDingCA can decide whether to strip a trailing suffix.
									commonName = this.ShangDingCA(certDesc.ToUpper(), commonName);
									result = commonName;
								}
							}
							else
							{
								// Other type-2 certificates use the first comma-separated part of
								// CertIssueValue.
								result = issueValue.Split(new char[]
								{
									','
								})[0];
							}
						}
					}
				}
				return result;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "获取证书单位名称:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Removes a trailing parenthesised suffix from DN_O_Value, but only when issuer contains
		/// neither of its two markers. Both checks run in order, so the second tests the string the
		/// first may already have shortened. Any exception returns the input unchanged.
		/// </summary>
		private string ShangDingCA(string issuer, string DN_O_Value)
		{
			string result;
			try
			{
				if (!issuer.ToUpper().Contains("EPOINTSIGN") && !issuer.ToUpper().Contains("IWEBITY"))
				{
					// A match on the full-width parenthesis pattern drops a fixed six characters
					// from the end, whatever the length of the match.
					Match match = new Regex("（[^ ]+商鼎.CA）$", RegexOptions.IgnoreCase).Match(DN_O_Value);
					bool success = match.Success;
					if (success)
					{
						DN_O_Value = DN_O_Value.Substring(0, DN_O_Value.Length - 6);
					}
					// A match on the half-width form drops exactly the matched text, unless the
					// match equals the one literal that is kept.
					match = new Regex("\\([^ ]+商鼎.CA\\)$", RegexOptions.IgnoreCase).Match(DN_O_Value);
					bool success2 = match.Success;
					if (success2)
					{
						string matchedSuffix = match.Value;
						if (!"(安徽省商鼎电子CA)".Equals(matchedSuffix))
						{
							DN_O_Value = DN_O_Value.Substring(0, DN_O_Value.Length - matchedSuffix.Length);
						}
					}
					result = DN_O_Value;
				}
				else
				{
					result = DN_O_Value;
				}
			}
			catch (Exception)
			{
				result = DN_O_Value;
			}
			return result;
		}

		/// <summary>
		/// Returns the expiry as the back end formats it: NotAfterSystemTime for type 1, the COM
		/// CertValiDate value for type 2.
		/// </summary>
		public override string GetCertValidDate()
		{
			try
			{
				string result = "";
				if (this.certtype == 1)
				{
					if (this.m_cert == null)
					{
						this.LoadSignCertificate();
					}
					result = this.m_cert.NotAfterSystemTime;
				}
				else
				{
					if (this.certtype == 2)
					{
						result = this.m_hencent.GetType().InvokeMember("CertValiDate", BindingFlags.InvokeMethod, null, this.m_hencent, null).ToString();
					}
				}
				return result;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "获取证书过期时间:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// mainAttr is not used. Type 1 returns the signing certificate's issuer and type 2 the COM
		/// description text; CertInit, GetSealInfo and CheckCert search this string for marker
		/// substrings.
		/// </summary>
		public override string GetCertDN(string mainAttr)
		{
			try
			{
				string certIssuer = "";
				if (this.certtype == 1)
				{
					if (this.m_cert == null)
					{
						this.LoadSignCertificate();
					}
					certIssuer = this.m_cert.Issuer;
				}
				else
				{
					if (this.certtype == 2)
					{
						certIssuer = this.m_hencent.GetType().InvokeMember("CertDesText", BindingFlags.InvokeMethod, null, this.m_hencent, null).ToString();
					}
				}
				return certIssuer;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "获取证书DN:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Type 1 reloads the encryption certificate and returns its subject key id; type 2 asks
		/// for EnCertSKID. Errors go to ShowLog rather than WriteLog and give "".
		/// </summary>
		public override string GetCertSKID()
		{
			try
			{
				string result = "";
				if (this.certtype == 1)
				{
					this.LoadEncryptCertificate();
					result = this.m_cert_jm.CertSubjectKeyID;
				}
				else
				{
					if (this.certtype == 2)
					{
						result = this.m_hencent.GetType().InvokeMember("EnCertSKID", BindingFlags.InvokeMethod, null, this.m_hencent, null).ToString();
					}
				}
				return result;
			}
			catch (Exception ex)
			{
				this.ShowLog("获取证书SKid:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Type 1 returns the signing certificate content and type 2 the COM product info.
		/// GetCertUnitName and CheckCert parse this string as a certificate, and GetSealInfo stores
		/// it as signcert.
		/// </summary>
		public override string GetCertConext()
		{
			try
			{
				string result = "";
				if (this.certtype == 1)
				{
					if (this.m_cert == null)
					{
						this.LoadSignCertificate();
					}
					result = this.m_cert.Content;
				}
				else
				{
					if (this.certtype == 2)
					{
						result = this.m_hencent.GetType().InvokeMember("GetProductInfo", BindingFlags.InvokeMethod, null, this.m_hencent, null).ToString();
					}
				}
				return result;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "获取证书内容:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Runs CertInit on every call, which reclassifies the medium and reloads both certificates
		/// before signing; its return value is not checked. Type 1 produces a PKCS#1 signature from
		/// the signing certificate, type 2 calls the COM SignData with the product info. Failures
		/// are logged together with the plain text and give "".
		/// </summary>
		public override string SignData(string plainText, short signType)
		{
			// Passing an empty certIssuerInfo leaves certChainArr as an earlier CertInit set it.
			this.CertInit(1, "", "");
			string result;
			try
			{
				string signedData = "";
				if (this.certtype == 1)
				{
					if (this.m_cert == null)
					{
						this.LoadSignCertificate();
					}
					signedData = this.m_cert.PKCS1String(plainText);
				}
				else
				{
					if (this.certtype == 2)
					{
						string certNoValue = this.m_hencent.GetType().InvokeMember("GetProductInfo", BindingFlags.InvokeMethod, null, this.m_hencent, null).ToString();
						signedData = this.m_hencent.GetType().InvokeMember("SignData", BindingFlags.InvokeMethod, null, this.m_hencent, new object[]
						{
							plainText,
							certNoValue,
							0,
							1
						}).ToString();
					}
				}
				result = signedData;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, string.Concat(new string[]
				{
					"签名失败:",
					ex.Message,
					Environment.NewLine,
					"堆栈:",
					ex.StackTrace,
					"PlainText:",
					plainText
				}));
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Only plainText, encCert and signValue are used. The issuer of encCert decides which
		/// verifier runs: certificates from the listed issuers are checked with
		/// CertificateX.PKCS1Verify, all others with the COM detached-signature check.
		/// </summary>
		public override string DataVerify(string plainText, string encCert, string signValue, short HashAlog, string extInfo, short encType, short bContainCert)
		{
			try
			{
				// encCert is Base64 text that X509Certificate2 parses from its UTF-8 bytes; the
				// issuer is decoded with comma separators before the substring tests.
				X509Certificate2 x509Certificate = new X509Certificate2(Encoding.UTF8.GetBytes(encCert));
				string issuerName = x509Certificate.Issuer;
				X500DistinguishedName issuerDN = new X500DistinguishedName(issuerName);
				issuerName = issuerDN.Decode(X500DistinguishedNameFlags.UseCommas);
				if (issuerName.Contains("NIST") || issuerName.Contains("EPOINTSIGN") || (issuerName.Contains("NGCCA/INTERNAL") && issuerName.Contains("/INTERNAL")) || (issuerName.Contains("JM test Sub SM2 CA 1") || issuerName.Contains("CN=JGROOTCA@EPOINTSIGN") || issuerName.Contains("JM test Sub SM2 CA 1") || CaSealProvider.MatchesIssuerPattern(issuerName)))
				{
					// The collection is created on demand, so this branch works without CAInit.
					// The COM branch below needs m_hencent from CAInit; when it is null the call
					// throws into the catch.
					if (this.m_cert_coll == null)
					{
						this.m_cert_coll = new CertificateCollectionXClass();
					}
					CertificateX verifyCert = this.m_cert_coll.CreateCertificateBase64(encCert);
					if (verifyCert.PKCS1Verify(signValue, plainText).ToString() == "true")
					{
						return "0";
					}
					return "true";
				}
				bool signatureValid = this.m_hencent.GetType().InvokeMember("SignDataVerifyES_DetachedByCert", BindingFlags.InvokeMethod, null, this.m_hencent, new object[]
				{
					plainText,
					signValue,
					encCert,
					0
				}).ToString() == "true";
				if (signatureValid)
				{
					return "0";
				}
				return "true";
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, string.Concat(new string[]
				{
					"服务器验签:",
					ex.Message,
					Environment.NewLine,
					"堆栈:",
					ex.StackTrace,
					"plainText:",
					plainText,
					"encCert:",
					encCert,
					"signValue",
					signValue
				}));
				return "true";
			}
		}

		/// <summary>
		/// Verifies a detached signature and returns "true" or "0". Certificates from the listed
		/// issuers go through PKCS1Verify. All others go through the COM object in up to three
		/// steps, each tried only when the previous one did not succeed.
		/// </summary>
		public override string DataVerifyOnServer(string plain, string cert, string sign)
		{
			object verifier = null;
			string result;
			try
			{
				X509Certificate2 certificate = new X509Certificate2(Encoding.UTF8.GetBytes(cert));
				string issuerName = certificate.Issuer;
				X500DistinguishedName issuerDN = new X500DistinguishedName(issuerName);
				issuerName = issuerDN.Decode(X500DistinguishedNameFlags.UseCommas);
				if (issuerName.Contains("NIST") || issuerName.Contains("EPOINTSIGN") || (issuerName.Contains("NGCCA/INTERNAL") && issuerName.Contains("/INTERNAL")) || (issuerName.Contains("JM test Sub SM2 CA 1") || issuerName.Contains("CN=JGROOTCA@EPOINTSIGN") || issuerName.Contains("JM test Sub SM2 CA 1") || CaSealProvider.MatchesIssuerPattern(issuerName)))
				{
					if (this.m_cert_coll == null)
					{
						this.m_cert_coll = new CertificateCollectionXClass();
					}
					CertificateX verifyCert = this.m_cert_coll.CreateCertificateBase64(cert);
					if (verifyCert.PKCS1Verify(sign, plain).ToString() == "true")
					{
						result = "true";
					}
					else
					{
						result = "0";
					}
				}
				else
				{
					// The COM object is created here when missing, so this method also works
					// before CAInit.
					if (this.m_hencent == null)
					{
						Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid("566F6B37-314F-4221-AE90-251C5EE84B76"));
						this.m_hencent = Activator.CreateInstance(typeFromCLSID);
					}
					string issuerSign = ConfigurationManager.AppSettings["IssuerSign"];
					// Resets the COM signing state with the IssuerSign setting before verifying.
					this.m_hencent.GetType().InvokeMember("SignDataReset", BindingFlags.InvokeMethod, null, this.m_hencent, new object[]
					{
						issuerSign
					});
					// The && short-circuits: when SMSimpleCS has any value, SignDataVerify is
					// skipped and the detached check runs instead.
					bool signatureValid = string.IsNullOrEmpty(ConfigurationManager.AppSettings["SMSimpleCS"]) && Convert.ToBoolean(this.m_hencent.GetType().InvokeMember("SignDataVerify", BindingFlags.InvokeMethod, null, this.m_hencent, new object[]
					{
						plain,
						sign,
						0
					}));
					if (signatureValid)
					{
						result = "true";
					}
					else
					{
						object detachedResult = this.m_hencent.GetType().InvokeMember("SignDataVerifyES_DetachedByCert", BindingFlags.InvokeMethod, null, this.m_hencent, new object[]
						{
							plain,
							sign,
							cert,
							0
						});
						if (string.IsNullOrEmpty(detachedResult.ToString()) || detachedResult.ToString() != "true")
						{
							// Last resort: a second COM object by another CLSID, whose DataVerify
							// reports success as "0". plain.Length is passed as the data length,
							// which counts UTF-16 characters, not bytes.
							verifier = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("89FD6244-F2D3-4341-A32C-E45DCDFE6059")));
							bool verifyFailed = verifier.GetType().InvokeMember("DataVerify", BindingFlags.InvokeMethod, null, verifier, new object[]
							{
								cert,
								plain,
								plain.Length,
								sign
							}).ToString() != "0";
							if (verifyFailed)
							{
								return "0";
							}
						}
						result = "true";
					}
				}
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "服务器验签:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
				result = "0";
			}
			finally
			{
				// Drops the reference to the fallback verifier whether verification returned or
				// threw.
				verifier = null;
			}
			return result;
		}

		/// <summary>
		/// Type 1 reloads the encryption certificate and returns its content; type 2 returns the
		/// COM EnCertB64Value.
		/// </summary>
		public override string GetCertEncrypt()
		{
			try
			{
				string result = "";
				if (this.certtype == 1)
				{
					this.LoadEncryptCertificate();
					result = this.m_cert_jm.Content;
				}
				else
				{
					if (this.certtype == 2)
					{
						result = this.m_hencent.GetType().InvokeMember("EnCertB64Value", BindingFlags.InvokeMethod, null, this.m_hencent, null).ToString();
					}
				}
				return result;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "获取加密证书:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Encrypts plainText for the certificate stored at Certlocation when that file exists,
		/// otherwise for this instance's own encryption certificate. A null or missing path takes
		/// the default branch, and failures in either branch are logged and give "".
		/// </summary>
		public override string GetEncryptSK(string plainText, string Certlocation)
		{
			bool certFileExists = File.Exists(Certlocation);
			string result;
			if (certFileExists)
			{
				this.ShowLog("加密文件检测:证书存在");
				// Strips the PEM armour and line breaks to leave one Base64 line: "-----BEGIN
				// CERTIFICATE-----\r\nMIIB...\r\n-----END CERTIFICATE-----" becomes "MIIB...".
				// Text outside the armour lines is kept.
				string certBase64 = File.ReadAllText(Certlocation).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
				certBase64 = certBase64.Replace("\r", "");
				certBase64 = certBase64.Replace("\n", "");
				try
				{
					X509Certificate2 x509Certificate = new X509Certificate2(Encoding.UTF8.GetBytes(certBase64));
					string issuerName = x509Certificate.Issuer;
					X500DistinguishedName issuerDN = new X500DistinguishedName(issuerName);
					issuerName = issuerDN.Decode(X500DistinguishedNameFlags.UseCommas);
					if (issuerName.Contains("NIST") || issuerName.Contains("EPOINTSIGN") || (issuerName.Contains("NGCCA/INTERNAL") && issuerName.Contains("/INTERNAL")) || (issuerName.Contains("JM test Sub SM2 CA 1") || issuerName.Contains("CN=JGROOTCA@EPOINTSIGN") || issuerName.Contains("JM test Sub SM2 CA 1") || CaSealProvider.MatchesIssuerPattern(issuerName)))
					{
						certBase64 = certBase64.Replace("\r", "");
						certBase64 = certBase64.Replace("\n", "");
						// Uses the shared collection without creating it, so this branch relies on
						// CAInit having set m_cert_coll.
						CertificateX fileCert = this.m_cert_coll.CreateCertificateBase64(certBase64);
						result = fileCert.PublicEncrypt(plainText);
					}
					else
					{
						result = this.m_hencent.GetType().InvokeMember("EnvelopData", BindingFlags.InvokeMethod, null, this.m_hencent, new object[]
						{
							plainText,
							certBase64,
							0
						}).ToString();
					}
				}
				catch (Exception ex)
				{
					this.WriteLog(CABase.LogLevel.Error, "证书加密:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
					result = "";
				}
			}
			else
			{
				this.ShowLog("加密文件检测:证书不存在，以默认证书加密");
				try
				{
					string envelopedData = "";
					// Default branch: type 1 encrypts with the public key of m_cert_jm, type 2
					// envelopes for the COM encryption certificate. GetDecryptSK reverses this
					// branch with the matching private key.
					if (this.certtype == 1)
					{
						this.LoadEncryptCertificate();
						envelopedData = this.m_cert_jm.PublicEncrypt(plainText);
					}
					else
					{
						if (this.certtype == 2)
						{
							string certNoValue = this.m_hencent.GetType().InvokeMember("EnCertB64Value", BindingFlags.InvokeMethod, null, this.m_hencent, null).ToString();
							envelopedData = this.m_hencent.GetType().InvokeMember("EnvelopData", BindingFlags.InvokeMethod, null, this.m_hencent, new object[]
							{
								plainText,
								certNoValue,
								0
							}).ToString();
						}
					}
					result = envelopedData;
				}
				catch (Exception ex2)
				{
					this.WriteLog(CABase.LogLevel.Error, "默认证书加密:" + ex2.Message + Environment.NewLine + "堆栈:" + ex2.StackTrace);
					result = "";
				}
			}
			return result;
		}

		/// <summary>
		/// Reverses the default branch of GetEncryptSK: type 1 decrypts with the encryption
		/// certificate's private key, type 2 calls the COM UnEnvelopData. Errors give "".
		/// </summary>
		public override string GetDecryptSK(string encStr)
		{
			try
			{
				string result = "";
				if (this.certtype == 1)
				{
					this.LoadEncryptCertificate();
					result = this.m_cert_jm.PrivateDecrypt(encStr);
				}
				else
				{
					if (this.certtype == 2)
					{
						result = this.m_hencent.GetType().InvokeMember("UnEnvelopData", BindingFlags.InvokeMethod, null, this.m_hencent, new object[]
						{
							encStr,
							0
						}).ToString();
					}
				}
				return result;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "证书解密:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Builds browser script. When the user confirms the install prompt, it creates the ActiveX
		/// objects, configures them with the server name, IssuerSign and the issuer chain, and
		/// records their function and object names as body attributes for page scripts. Otherwise
		/// it creates the editor and the Objectclsid2 control and sets signtype to "WX".
		/// </summary>
		public override StringBuilder EpClientJS()
		{
			string serverUrl = this.GetServerUrl();
			string issuerSign = ConfigurationManager.AppSettings["IssuerSign"];
			StringBuilder script = new StringBuilder();
			string[] issuers = this.GetIssuer().Split(new char[]
			{
				';'
			});
			// Same chain XML and GB2312-then-Base64 encoding as SignService. Base64 contains no
			// quote characters, so the value can sit inside the single-quoted JavaScript literal
			// below.
			XmlDocument chainXml = new XmlDocument();
			XmlElement chainListElement = chainXml.CreateElement("ChainList");
			chainXml.AppendChild(chainListElement);
			for (int i = 0; i < issuers.Length; i++)
			{
				XmlElement certElement = chainXml.CreateElement("cert");
				chainListElement.AppendChild(certElement);
				XmlElement contentElement = chainXml.CreateElement("Content");
				contentElement.InnerText = issuers[i];
				certElement.AppendChild(contentElement);
				XmlElement certTypeElement = chainXml.CreateElement("CertType");
				certTypeElement.InnerText = "810";
				certElement.AppendChild(certTypeElement);
			}
			byte[] chainXmlBytes = Encoding.GetEncoding("GB2312").GetBytes(chainXml.InnerXml.ToString());
			string chainXmlBase64 = Convert.ToBase64String(chainXmlBytes, 0, chainXmlBytes.Length);
			string ocxSetting = ConfigurationManager.AppSettings["W4ODE"];
			string[] ocxArgs = new string[]
			{
				"",
				""
			};
			// W4ODE is split on '@' into two arguments for the second branch. A value with no '@'
			// leaves one element, and the ocxArgs[1] access further down then throws out of this
			// method.
			if (!string.IsNullOrEmpty(ocxSetting))
			{
				ocxArgs = ocxSetting.Split(new char[]
				{
					'@'
				});
			}
			string ocxClsid = ConfigurationManager.AppSettings["Objectclsid2"];
			if (string.IsNullOrEmpty(ocxClsid))
			{
				ocxClsid = "713579CA-C3FF-48E0-9F98-d5AD563C958E";
			}
			// Configuration values are concatenated into the script verbatim, so their text
			// becomes part of the generated JavaScript.
			StringBuilder scriptLines = script;
			scriptLines.AppendLine("if(confirm('如果ActiveX控件未安装成功，请下载<a href=\"../Services/ClientHebca/hebca.CAB\">HEBCA.CAB</a>以及驱动<a href=\"../Services/ClientHebca/HidClient.exe\">HidClient.exe</a>进行安装。安装完成可点确定后再点判断提示......')==1){");
			scriptLines.AppendLine("var HEBCASetup = document.createElement(\"div\");");
			scriptLines.AppendLine("HEBCASetup.innerHTML='<OBJECT ID=\"HebcaSetup\" name=\"HebcaSetup\" classid=\"clsid:d8a5d6f9-e011-45da-962d-665aec4994b0\" codebase=\"../Services/ClientHebca/hebca.CAB#version=1,0,13,1\"></OBJECT>';");
			scriptLines.AppendLine("document.body.appendChild(HEBCASetup);EpSignPrepareSetup = document.getElementById(\"HebcaSetup\");EpSignPrepareSetup.setXSAddr(\"" + issuerSign + "\");");
			scriptLines.AppendLine("EpSignPrepareSetup.SignDataReset(1);");
			scriptLines.AppendLine("var DocEditSetup = document.createElement(\"div\");");
			scriptLines.AppendLine("DocEditSetup.innerHTML='<OBJECT ID=\"DocEditSetup\" name=\"DocEditSetup\"  classid=\"clsid:713579ca-c3ff-48e0-9f98-d5ad563cda9d\" codebase=\"../Res/IWebOB.cab#version=1,0,0,56\"></OBJECT>';");
			scriptLines.AppendLine("document.body.appendChild(DocEditSetup);EpDocEditSetup = document.getElementById('DocEditSetup');EpDocEditSetup.SetServerInf('" + serverUrl + "');");
			scriptLines.AppendLine("var hebca = document.createElement(\"div\");hebca.innerHTML='<OBJECT id=\"hebcaX\"  classid=\"clsid:d8a5d6f9-e011-45da-962d-665aec4994b0\" ></OBJECT>';document.body.appendChild(hebca);hebcaX=document.getElementById('hebcaX');hebcaX.setXSAddr('" + serverUrl + "');");
			scriptLines.AppendLine("hebcaX.SignDataReset(1);");
			scriptLines.AppendLine("hebcaX.setChainCert('" + chainXmlBase64 + "',0);");
			string attrValue1 = "setChainCert('" + chainXmlBase64 + "',0)";
			string attrValue2 = "SignDataReset(1)";
			string attrValue3 = "SealDataIsDisabled";
			string attrValue4 = "signpubiskeyalg";
			string attrValue5 = "WebOADownLoadFile";
			string attrValue6 = "getWebOALa";
			string attrValue7 = "getCertSealData";
			string attrValue8 = "getCardSealData";
			string signTypeValue = "hebcaX";
			string attrValue9 = "EpOCX";
			string attrValue10 = "DocEditSetup";
			string attrValue11 = "WebOALa";
			string attrValue12 = "SetServerInf('" + issuerSign + "')";
			string attrValue13 = "HEBCA";
			string attrValue14 = "WX";
			string attrName1 = "chaincert";
			string attrName2 = "chainreset";
			string attrName3 = "sealdisabled";
			string attrName4 = "keyalg";
			string attrName5 = "downloadfun";
			string attrName6 = "getWebOALa";
			string attrName7 = "certsealfun";
			string attrName8 = "cardsealfun";
			string attrName9 = "ocxid";
			string attrName10 = "editid";
			string attrName11 = "oaid";
			string attrName12 = "serverinf";
			string attrName13 = "signtype1";
			string attrName14 = "signtype2";
			// Each setAttribute pairs one attrName with the attrValue of the same number, except
			// signtype, which takes signTypeValue.
			scriptLines.AppendLine("document.body.setAttribute(\"signDataReset\",\"true\");");
			scriptLines.AppendLine("document.body.setAttribute(\"" + attrName1 + "\",\"" + attrValue1 + "\");");
			scriptLines.AppendLine("document.body.setAttribute(\"" + attrName2 + "\",\"" + attrValue2 + "\");");
			scriptLines.AppendLine("document.body.setAttribute(\"" + attrName3 + "\",\"" + attrValue3 + "\");");
			scriptLines.AppendLine("document.body.setAttribute(\"" + attrName4 + "\",\"" + attrValue4 + "\");");
			scriptLines.AppendLine("document.body.setAttribute(\"" + attrName5 + "\",\"" + attrValue5 + "\");");
			scriptLines.AppendLine("document.body.setAttribute(\"" + attrName6 + "\",\"" + attrValue6 + "\");");
			scriptLines.AppendLine("document.body.setAttribute(\"" + attrName7 + "\",\"" + attrValue7 + "\");");
			scriptLines.AppendLine("document.body.setAttribute(\"signtype\",\"" + signTypeValue + "\");");
			scriptLines.AppendLine("document.body.setAttribute(\"" + attrName8 + "\",\"" + attrValue8 + "\");");
			scriptLines.AppendLine("document.body.setAttribute(\"" + attrName9 + "\",\"" + attrValue9 + "\");");
			scriptLines.AppendLine("document.body.setAttribute(\"" + attrName10 + "\",\"" + attrValue10 + "\");");
			scriptLines.AppendLine("document.body.setAttribute(\"" + attrName11 + "\",\"" + attrValue11 + "\");");
			scriptLines.AppendLine("document.body.setAttribute(\"" + attrName12 + "\",\"" + attrValue12 + "\");");
			scriptLines.AppendLine("document.body.setAttribute(\"" + attrName14 + "\",\"" + attrValue14 + "\");");
			scriptLines.AppendLine("document.body.setAttribute(\"" + attrName13 + "\",\"" + attrValue13 + "\");");
			scriptLines.AppendLine("}");
			scriptLines.AppendLine("else{");
			scriptLines.AppendLine("var DocEditSetup = document.createElement(\"div\");DocEditSetup.innerHTML='<OBJECT ID=\"DocEditSetup\" name=\"DocEditSetup\"  classid=\"clsid:713579ca-c3ff-48e0-9f98-d5ad563cda9d\" codebase=\"../Res/IWebOB.cab#version=1,0,0,56\"></OBJECT>';");
			scriptLines.AppendLine("document.body.appendChild(DocEditSetup);EpDocEditSetup = document.getElementById('DocEditSetup');");
			scriptLines.AppendLine("document.body.setAttribute(\"signtype\",\"WX\");");
			scriptLines.AppendLine("var alvorio = document.createElement(\"div\");alvorio.innerHTML='<OBJECT id=\"EpOCX\" name=\"EpOCX\" codeBase=\"../Res/DocEditHelper.CAB#version=1,1,0,1\" classid=\"CLSID:" + ocxClsid + "\"></OBJECT>';document.body.appendChild(alvorio);EpOCXX=document.getElementById('EpOCX');hebcaX.setXSAddr('" + ocxArgs[0] + "');EpOCXX.SendTwoBlockData('" + ocxArgs[1] + "','getWebOALa','" + ocxArgs[1] + "');}");
			return script;
		}

		/// <summary>
		/// Returns fixed object and container markup that does not depend on configuration.
		/// </summary>
		public override StringBuilder EpClientObj()
		{
			StringBuilder objectTags = new StringBuilder();
			objectTags.AppendLine("<object id=\"hebcaX\" name=\"hebcaX\" codeBase=\"../Services/ClientHebca/hebca.CAB#version=1,0,13,1\" classid=\"CLSID:d8a5d6f9-e011-45da-962d-665aec7104b6\"></object>");
			objectTags.AppendLine("<OBJECT id=\"EpOCX\" name=\"EpOCX\" codeBase=\"../Res/DocEditHelper.CAB#version=1,1,0,1\" classid=\"CLSID:13DEED11-14B3-401B-AEB9-814360B9D7CA\"></OBJECT>");
			objectTags.AppendLine("<OBJECT id=\"DocEditSetup\" name=\"DocEditSetup\"  classid=\"clsid:713579ca-c3ff-48e0-9f98-d5ad563cGDHG\"  codebase=\"../Res/IWebOB.cab#version=1,0,0,56\"></OBJECT>");
			objectTags.AppendLine("<OBJECT id=\"WebOALa\" name=\"WebOALa\" codeBase=\"../Services/WebOALa.exe#version=1,2,2,3\" classid=\"CLSID:93BD4C36-423C-4F44-B3FA-F7E445DCEA34\"  ></OBJECT>");
			objectTags.AppendLine("<div id=\"EpSealHost\" style=\"display:none\">");
			objectTags.AppendLine("<span id=\"EpSealInfo\"></span>");
			objectTags.AppendLine("<OBJECT id=\"DocEditSetup\" name=\"DocEditSetup\"  classid=\"clsid:713579ca-c3ff-48e0-9f98-d5ad563cGDHG\"  codebase=\"../Res/IWebOB.cab#version=1,0,0,56\"></OBJECT>");
			objectTags.AppendLine("</div>");
			return objectTags;
		}

		/// <summary>
		/// Needs a current HTTP request. ApplicationPath "/" becomes "/", and "/app" becomes
		/// "/app/", so the stylesheet link is rooted at the application.
		/// </summary>
		public override StringBuilder EpClientJS4JS()
		{
			StringBuilder markup = new StringBuilder();
			string appPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
			markup.AppendLine("<link rel=\"stylesheet\" type=\"text/css\" href=\"" + appPath + "Res/Epjs/Css/font-awesome.min.css\">");
			return markup;
		}

		public override string EpClientAxdName()
		{
			return "";
		}

		/// <summary>
		/// "810" matches the CertType that SignService and EpClientJS write for every chain entry.
		/// </summary>
		public override string ZhengShuType()
		{
			return "810";
		}

		/// <summary>
		/// Hosts the editor ActiveX control on a Form that is never shown, so the control can be
		/// initialised and asked to check the PIN. The control's result 1 gives 1, any other result
		/// gives 0, and an exception gives 2. Both objects are disposed on every path.
		/// </summary>
		public override int CheckUserPin(string pin)
		{
			Form form = null;
			AxDocEdit axDocEdit = null;
			int result;
			try
			{
				axDocEdit = new AxDocEdit();
				form = new Form();
				axDocEdit.BeginInit();
				form.Controls.Add(axDocEdit);
				axDocEdit.EndInit();
				if (axDocEdit.CheckUserPin(28, pin, "") == 1)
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
				this.WriteLog(CABase.LogLevel.Error, "pin验证:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
				result = 2;
			}
			finally
			{
				if (form != null)
				{
					form.Dispose();
				}
				if (axDocEdit != null)
				{
					axDocEdit.Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the same device serial that initType checks for the "91" HSM prefix, or "" when
		/// it cannot be read.
		/// </summary>
		public override string GetDeviceNum()
		{
			string result;
			try
			{
				string deviceSN = new CertXClass().Alvorio_GetDevSN(0).ToString();
				result = deviceSN;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "获取介质串号:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override int GetCerType()
		{
			return 1;
		}

		/// <summary>
		/// Returns a new dictionary of three fixed entries on each call.
		/// </summary>
		public override Dictionary<string, string> T_SignInfo()
		{
			return new Dictionary<string, string>
			{
				{
					"GW_GZFS",
					"POST"
				},
				{
					"GW_GZYRL",
					"http://fileservice.example:8080/FileService"
				},
				{
					"MonhuiMH",
					"Sealsoft,modal:Get,marshal:base64_gzip"
				}
			};
		}

		[STAThread]
		public override string CheckCert()
		{
			// Relies on flags from the last CertInit. They are tested in a fixed priority order:
			// remote status for IsBJCA or IsACAUI, then the HSM branch, then IsShangDingOk, then
			// the token check for IsQSTCA. Any exception gives "false".
			try
			{
				if (this.IsBJCA || this.IsACAUI)
				{
					if (this.CheckCertBySeCertRc())
					{
						return "true";
					}
					return "false";
				}
				if (this.isHSM)
				{
					// GetCertConext reloads the signing certificate when initType took the HSM
					// path without loading one, so m_cert is usually set by the time FriendlyName
					// is read.
					byte[] cert_bytes = Encoding.UTF8.GetBytes(this.GetCertConext());
					X509Certificate2 x509Certificate = new X509Certificate2(cert_bytes);
					if (x509Certificate.Subject.Contains("Root Net CA"))
					{
						return "true";
					}
					string friendlyName = this.m_cert.FriendlyName;
					if (this.m_cert.Issuer.ToUpper().Contains("EPOINTSIGN") && friendlyName.ToLower().Contains("towallet") && friendlyName.ToLower().Contains("towallet"))
					{
						// The wallet id is the third '@' part of FriendlyName without its first
						// two characters; fewer than three parts throw and the method returns
						// "false".
						string walletId = friendlyName.Split(new char[]
						{
							'@'
						})[2].Substring(2);
						foreach (string chainEntry in this.certChainArr)
						{
							if (chainEntry.Contains(walletId))
							{
								return "true";
							}
						}
					}
					return "true";
				}
				if (this.IsShangDingOk)
				{
					string shangDingName = this.m_cert.FriendlyName;
					if (shangDingName.ToLower().Contains("岁鼎ca") && shangDingName.ToLower().Contains("towallet"))
					{
						// Same wallet-id rule as the HSM branch, but four leading characters are
						// dropped.
						string walletId2 = shangDingName.Split(new char[]
						{
							'@'
						})[2].Substring(4);
						foreach (string chainEntry2 in this.certChainArr)
						{
							if (chainEntry2.Contains(walletId2))
							{
								return "true";
							}
						}
					}
					return "true";
				}
				bool isQSTCA = this.IsQSTCA;
				if (isQSTCA)
				{
					if (this.CheckCertByTokenUrl())
					{
						return "true";
					}
					// On a failed token check the caller gets this message text instead of
					// "false".
					return "联通CA服务器未正确返回数据";
				}
				ComFunction.ShowLog("DN=" + this.GetCertDN(""));
				return "true";
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "CheckCert:" + ex.Message + Environment.NewLine + "CheckCert:" + ex.StackTrace);
				return "false";
			}
			finally
			{
				// Closes and disposes the form and plugin fields if they are set, whichever branch
				// returned.
				if (this.objForm != null)
				{
					this.objForm.Close();
					this.objForm.Dispose();
				}
				if (this.pdfPluginCtrl != null)
				{
					this.pdfPluginCtrl.Dispose();
				}
				ComFunction.ShowLog("CheckCert完成");
			}
		}

		/// <summary>
		/// Posts an empty body to a URL from the Objectclsid2 setting, or to a fixed prefix
		/// followed by the certificate serial. Succeeds only when the response status is 0 and some
		/// certChainArr part contains certInfo.certStatus. Every failure gives false.
		/// </summary>
		private bool CheckCertBySeCertRc()
		{
			bool result;
			try
			{
				CaSealProvider.SealServerConfig sealServerConfig = new CaSealProvider.SealServerConfig();
				if (string.IsNullOrEmpty(sealServerConfig.GetCertificateKey()))
				{
					sealServerConfig.SetCertificateKey("713579CA-C3FF-48E0-9F98-d5AD563C958E" + this.GetCertSN());
				}
				ComFunction.ShowLog(string.Format("DTU:QST:联通CA:获取证书状态，服务器运程调用URL:{0}。", sealServerConfig.GetCertificateKey()));
				// HttpPostJson returns null on any error, and JObject.Parse(null) then throws into
				// the general catch, giving false.
				JObject statusResponse = JObject.Parse(this.HttpPostJson(sealServerConfig.GetCertificateKey(), ""));
				if ((int)statusResponse["status"] == 0)
				{
					JToken certInfo = statusResponse["certInfo"];
					// A missing certStatus is null, and Contains(null) throws
					// ArgumentNullException, which also ends in false.
					string certStatus = certInfo["certStatus"]?.ToString();
					foreach (string chainItem in this.certChainArr)
					{
						if (chainItem.Contains(certStatus))
						{
							return true;
						}
					}
				}
				result = false;
			}
			catch (WebException ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "DTU:JD:联通CA:获取证书状态，服务器返回发生网络问题:" + ex.Message);
				result = false;
			}
			catch (Exception ex2)
			{
				this.WriteLog(CABase.LogLevel.Error, "DTU:JD:联通CA:获取证书状态，服务器返回错误:" + ex2.Message);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Sends a GET to the QstCertCheckUrl prefix, or a fixed one, followed by the certificate
		/// serial, and matches certInfo.certStatus against certChainArr as CheckCertBySeCertRc
		/// does. Unlike that method, exceptions here return true.
		/// </summary>
		private bool CheckCertByTokenUrl()
		{
			try
			{
				CaSealProvider.TokenConfig tokenConfig = new CaSealProvider.TokenConfig();
				if (string.IsNullOrEmpty(tokenConfig.GetPrefix()))
				{
					tokenConfig.SetPrefix("http://certcheck.example:11301/CertCheckService?certSN=");
				}
				string url = tokenConfig.GetPrefix() + this.GetCertSN();
				ComFunction.ShowLog(string.Format("DTU:QST:联通CA:获取证书状态，服务器运程调用URL:{0}。", url));
				// HttpGet returns "" on failure; JObject.Parse("") throws a reader exception,
				// which the general catch turns into true.
				JObject statusResponse = JObject.Parse(CaSealProvider.HttpGet(url));
				ComFunction.ShowLog("DTU:QST:联通CA:获取证书状态，服务器返回数据:" + ((statusResponse != null) ? statusResponse.ToString() : null));
				if ((int)statusResponse["status"] == 0)
				{
					JToken certInfo = statusResponse["certInfo"];
					string certStatus = certInfo["certStatus"]?.ToString();
					foreach (string chainItem in this.certChainArr)
					{
						if (chainItem.Contains(certStatus))
						{
							return true;
						}
					}
				}
				return false;
			}
			catch (WebException ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "DTU:QST:联通CA:获取证书状态，网络异常:" + ex.Message);
				return true;
			}
			catch (Exception ex2)
			{
				this.WriteLog(CABase.LogLevel.Error, "DTU:QST:联通CA:获取证书状态，处理异常:" + ex2.Message);
				return true;
			}
		}

		/// <summary>
		/// Reinitialises the back end, reads the certificate fields, then fills a seal list from
		/// the first source that yields one. Each entry in the list becomes a SealInfo, sized by
		/// the DN markers and the seal type, and the method returns a JSON array, or "" on failure.
		/// </summary>
		public override string GetSealInfo(string signType)
		{
			try
			{
				// An empty signType becomes "image". The same string is the '@'-separated
				// parameter set for the plugin and cloud-stamp sources, and "image" has neither
				// "towallet" nor enough parts, so those sources return "" for it.
				if (string.IsNullOrEmpty(signType))
				{
					signType = "image";
				}
				if (this.m_hencent == null)
				{
					Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid("566F6B37-314F-4221-AE90-251C5EE84B76"));
					this.m_hencent = Activator.CreateInstance(typeFromCLSID);
				}
				if (this.m_cert_coll == null)
				{
					this.m_cert_coll = new CertificateCollectionXClass();
				}
				// Classification is repeated here, so this method works even when CertInit was not
				// called first.
				this.certtype = this.initType();
				if (this.certtype == 1)
				{
					if (!this.LoadSignCertificate())
					{
						return "";
					}
				}
				else
				{
					if (this.certtype == 2)
					{
						// Type 2 re-registers the chain and rereads the product info; an empty
						// result means no certificate and no seals.
						this.SignService();
						this.LoadProductInfo();
						if (string.IsNullOrEmpty(this.SignMsg))
						{
							return "";
						}
					}
				}
				string certDN = this.GetCertDN("");
				string certSN = this.GetCertSN();
				string certConext = this.GetCertConext();
				string certValidDate = this.GetCertValidDate();
				string certUnitName = this.GetCertUnitName();
				JArray sealArray = new JArray();
				SealInfo sealInfo = new SealInfo();
				sealInfo.certname = certUnitName;
				sealInfo.signcert = certConext;
				sealInfo.sealtime = certValidDate;
				string sealHeight = "";
				string sealWidth = "";
				string sealList = "";
				// DN markers choose the first source: the PDF plugin, the image reader in mode 69
				// or 119, or the seal server. The server's reply is already the final JSON array
				// and is returned as is.
				if (certDN.ToUpper().Contains("IDENTITYID") || certDN.ToUpper().Contains("NGCCA/INTERNAL"))
				{
					sealList = this.GetSealFromPdfPlugin(signType);
				}
				else
				{
					if (certDN.ToUpper().Contains("JM") || certDN.ToUpper().Contains("NIST") || certDN.ToUpper().Contains("NGCCA/INTERNAL"))
					{
						sealList = this.ReadSealImageData("", "69");
					}
					else
					{
						if (certDN.ToUpper().Contains("CN=JGROOTCA@EPOINTSIGN"))
						{
							sealList = this.ReadSealImageData("", "119");
						}
						else
						{
							if (certDN.ToUpper().Contains("EPOINTSIGN"))
							{
								sealList = this.QuerySealsFromServer("", certConext, certUnitName);
								if (!string.IsNullOrEmpty(sealList))
								{
									return sealList;
								}
							}
						}
					}
				}
				// When the DN-chosen source gives nothing, the token service is tried, then the
				// cloud stamp.
				if (string.IsNullOrEmpty(sealList))
				{
					sealList = this.BuildSealListFromToken(certSN);
				}
				if (string.IsNullOrEmpty(sealList))
				{
					sealList = this.GetSealFromCloudStamp(certSN, signType);
				}
				// The list format is entries separated by "@alvorio-zhengshi-niubi@", each
				// "type-name#alvorio-zhengshi-niubi#base64 image". An empty list produces a part
				// with no '-', and Substring(0, -1) then throws, so the method returns "".
				string[] sealEntries = Regex.Split(sealList, "@alvorio-zhengshi-niubi@");
				if (sealEntries.Length == 0)
				{
					return "";
				}
				int sealIndex = 1;
				foreach (string sealEntry in sealEntries)
				{
					string[] sealParts = Regex.Split(sealEntry, "#alvorio-zhengshi-niubi#");
					int dashIndex = sealParts[0].IndexOf('-');
					// Only the first '-' separates the fields: "810-A-B" gives type "810" and name
					// "A-B".
					string sealType = sealParts[0].Substring(0, dashIndex);
					string sealName = sealParts[0].Substring(dashIndex + 1);
					sealInfo.sealimg = sealParts[1];
					sealInfo.sealname = sealName;
					// For "JM" DNs, type 0 gets size 0 by 0, 810 gets 80 by 80, 1 keeps the image
					// height with width 30, and other types use the image's own size.
					if (certDN.ToUpper().Contains("JM") && sealType.Equals("0"))
					{
						sealHeight = "0";
						sealWidth = "0";
					}
					else
					{
						if (certDN.ToUpper().Contains("JM") && sealType.Equals("810"))
						{
							sealHeight = "80";
							sealWidth = "80";
						}
						else
						{
							if (certDN.ToUpper().Contains("JM") && sealType.Equals("1"))
							{
								sealHeight = Image.FromStream(new MemoryStream(Base64Util.decode(sealParts[1]))).Height.ToString();
								sealWidth = "30";
							}
							else
							{
								if (certDN.ToUpper().Contains("JM"))
								{
									Image sealImage = Image.FromStream(new MemoryStream(Base64Util.decode(sealParts[1])));
									sealHeight = sealImage.Height.ToString();
									sealWidth = sealImage.Width.ToString();
								}
							}
						}
					}
					// For these DNs, type 0 is 80 by 80. Types 810 and 1 get width 80 and height
					// 95 / width * height of the image, so a 190 by 100 image gives "50". These
					// rules run after the "JM" rules and override them.
					if (certDN.ToUpper().Contains("IDENTITYID") || certDN.ToUpper().Contains("NGCCA/INTERNAL"))
					{
						if (sealType.Equals("0"))
						{
							sealHeight = "80";
							sealWidth = "80";
						}
					}
					if (certDN.ToUpper().Contains("IDENTITYID") || certDN.ToUpper().Contains("NGCCA/INTERNAL"))
					{
						if (sealType.Equals("810"))
						{
							sealWidth = "80";
							Image sealImage = Image.FromStream(new MemoryStream(Base64Util.decode(sealInfo.sealimg)));
							int width = sealImage.Width;
							int height = sealImage.Height;
							sealHeight = (95f / (float)width * (float)height).ToString("#0.##");
						}
					}
					if (certDN.ToUpper().Contains("IDENTITYID") || certDN.ToUpper().Contains("NGCCA/INTERNAL"))
					{
						if (sealType.Equals("1"))
						{
							sealWidth = "80";
							Image sealImage = Image.FromStream(new MemoryStream(Base64Util.decode(sealInfo.sealimg)));
							int width = sealImage.Width;
							int height = sealImage.Height;
							sealHeight = (95f / (float)width * (float)height).ToString("#0.##");
						}
					}
					// Height and width are declared outside the loop, so a DN matching no rule
					// reuses the previous entry's size, or "" on the first.
					sealInfo.index = sealIndex.ToString();
					sealIndex++;
					sealInfo.sealtype = sealType;
					sealInfo.sealPicH = sealHeight;
					sealInfo.sealPicW = sealWidth;
					// The same SealInfo object is reused for every entry; serialising and
					// deserialising it gives each array element an independent snapshot.
					sealArray.Add(JsonConvert.DeserializeObject(JsonConvert.SerializeObject(sealInfo)));
				}
				return sealArray.ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "获取印章信息:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
			}
			return "";
		}

		/// <summary>
		/// Reads seal image data through the AxEpH5Tool control hosted on an unshown Form, using md
		/// as an integer mode. A non-numeric md throws and gives "". Disposing the form also
		/// disposes the control it contains.
		/// </summary>
		public string ReadSealImageData(string certSN, string md = "69")
		{
			string path = "FilePathWH";
			AxEpH5Tool axEpH5Tool = null;
			Form form = null;
			string result;
			try
			{
				axEpH5Tool = new AxEpH5Tool();
				form = new Form();
				axEpH5Tool.BeginInit();
				form.Controls.Add(axEpH5Tool);
				axEpH5Tool.EndInit();
				string imageData = axEpH5Tool.ReadImgData(Convert.ToInt32(md), path);
				if (string.IsNullOrEmpty(imageData))
				{
					result = "";
				}
				else
				{
					result = imageData;
				}
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, "获取五华动态印章信息图片:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
				result = "";
			}
			finally
			{
				if (form != null)
				{
					form.Dispose();
				}
				form = null;
			}
			return result;
		}

		/// <summary>
		/// Uses the PDF plugin's cloud stamp for parameters of the form "appid@secret@third@fourth"
		/// that contain "towallet". The result is kept only when it contains the entry delimiter;
		/// an empty certificate serial or any exception gives "".
		/// </summary>
		private string GetSealFromPdfPlugin(string sealParams)
		{
			// The form is placed far off screen and made visible, so its window handle exists
			// before the hosted control's methods are called.
			Form form = new Form();
			form.FormBorderStyle = FormBorderStyle.None;
			form.Location = new Point(-22000, -22000);
			form.StartPosition = FormStartPosition.Manual;
			form.ShowInTaskbar = false;
			form.Visible = true;
			AxZJGGZYPDFPlugInCtrl axZJGGZYPDFPlugInCtrl = new AxZJGGZYPDFPlugInCtrl();
			axZJGGZYPDFPlugInCtrl.Dock = DockStyle.Fill;
			axZJGGZYPDFPlugInCtrl.Location = new Point(-22000, -22000);
			axZJGGZYPDFPlugInCtrl.Name = "axZJGGZYPDFPlugInCtrl1";
			form.Controls.Add(axZJGGZYPDFPlugInCtrl);
			string result;
			try
			{
				if (string.IsNullOrEmpty(sealParams) || !sealParams.Contains("towallet"))
				{
					ComFunction.ShowLog("不包含岁鼎CA或初始化失败");
					result = "";
				}
				else
				{
					string[] paramParts = sealParams.Split(new char[]
					{
						'@'
					});
					// The third '@' part is appended to the certificate-service query, and fewer
					// than four parts make the later index access throw into the catch.
					string signCertUrl = "https://10.70.106.4:8082/BSSPlatform/api/GetServerCert?A=JSZFW&S=" + paramParts[2];
					axZJGGZYPDFPlugInCtrl.Ep_InitOpenApiServer(string.Concat(new string[]
					{
						"{\"ip\":\"10.70.125.36\",\"port\":\"8080\",\"logLevel\":\"INFO\",\"signcertUrl\":\"",
						signCertUrl,
						"\",\"APPID\":\"",
						paramParts[0],
						"\",\"SECRET\":\"",
						paramParts[1],
						"\"}"
					}));
					string certSN = this.GetCertSN();
					if (string.IsNullOrEmpty(certSN))
					{
						ComFunction.ShowLog("岁鼎初始化:序列号为空");
						result = "";
					}
					else
					{
						// Waits 500 ms after configuring the open-API server before requesting the
						// cloud stamp.
						Thread.Sleep(500);
						string stampResult = axZJGGZYPDFPlugInCtrl.Ep_InitCloudStamp(paramParts[0], paramParts[1], paramParts[2], paramParts[3], certSN);
						if (stampResult.Contains("#alvorio-zhengshi-niubi#"))
						{
							result = stampResult;
						}
						else
						{
							result = "";
						}
					}
				}
			}
			catch (Exception ex)
			{
				ComFunction.ShowLog("岁鼎调用异常:" + ex.ToString());
				result = "";
			}
			finally
			{
				if (form != null)
				{
					form.Dispose();
				}
				form = null;
			}
			return result;
		}

		/// <summary>
		/// Posts the app id, a timestamp, the SM3 hash of app id + time + secret and the signing
		/// certificate to the seal server, then maps each certInfo element to a SealInfo. Returns a
		/// JSON array with indexes from 1. A "result" containing "error" in any case, an empty
		/// reply or any exception gives "".
		/// </summary>
		public string QuerySealsFromServer(string certSN, string signCert, string certName)
		{
			try
			{
				string appId = ConfigurationManager.AppSettings["ZJSealAppId"];
				if (string.IsNullOrEmpty(appId))
				{
					appId = "YOUR_APP_ID";
				}
				string appSecret = ConfigurationManager.AppSettings["ZJSealAppSecret"];
				if (string.IsNullOrEmpty(appSecret))
				{
					appSecret = "YOUR_APP_SECRET";
				}
				string serverUrl = ConfigurationManager.AppSettings["ZJSealServerUrl"];
				if (string.IsNullOrEmpty(serverUrl))
				{
					serverUrl = "https://seal.example/api/getSealList";
				}
				// The timestamp is local time to the second in yyyyMMddHHmmss, and the hash covers
				// app id, time and secret concatenated in that order.
				string time = DateTime.Now.ToString("yyyyMMddHHmmss");
				string request = JsonConvert.SerializeObject(new NorvoBex.CYRAZO.ZJHXQZReq
				{
					appid = appId,
					time = time,
					hashdata = CaSealProvider.ComputeSm3Base64(appId + time + appSecret),
					cert = signCert
				});
				string response = CaSealProvider.SendRequest(serverUrl, request, "POST");
				if (string.IsNullOrEmpty(response))
				{
					return "";
				}
				JObject responseObject = JObject.Parse(response);
				// A reply without a "result" key makes the indexer return null, and ToString then
				// throws into the catch, giving "".
				if (!string.IsNullOrEmpty(responseObject["result"].ToString()) && responseObject["result"].ToString().ToLower().Contains("error"))
				{
					ComFunction.ShowLog("获取印章失败:" + response);
					return "";
				}
				JArray sealList = JArray.Parse(responseObject["certInfo"].ToString());
				SealInfo sealInfo = new SealInfo();
				sealInfo.certname = certName;
				sealInfo.signcert = signCert;
				int index = 1;
				JArray sealArray = new JArray();
				foreach (JToken seal in sealList)
				{
					sealInfo.sealimg = seal["sealdata"].ToString();
					sealInfo.sealname = seal["name"].ToString();
					sealInfo.sealPicH = seal["height"].ToString();
					sealInfo.sealPicW = seal["width"].ToString();
					sealInfo.sealtype = seal["pictype"].ToString();
					sealInfo.sealtime = seal["validtime"].ToString();
					sealInfo.index = index.ToString();
					index++;
					sealArray.Add(JsonConvert.DeserializeObject(JsonConvert.SerializeObject(sealInfo)));
				}
				return sealArray.ToString();
			}
			catch (Exception ex)
			{
				ComFunction.ShowLog("获取印章列表异常:" + ex.ToString());
			}
			return "";
		}

		public override bool NeedRootCheck()
		{
			return false;
		}

		/// <summary>
		/// Asks the platform's getdzyzs endpoint for the seals of a certificate serial and returns
		/// them in the delimited list format GetSealInfo parses. A non-zero status code, an empty
		/// list or any exception gives "".
		/// </summary>
		public string BuildSealListFromToken(string certSN)
		{
			string result;
			try
			{
				ComFunction.ShowLog("获取印章信息之RA印章服务");
				string sealList = "";
				string appId = ConfigurationManager.AppSettings["appId"];
				if (string.IsNullOrEmpty(appId))
				{
					appId = "";
				}
				string appSecret = ConfigurationManager.AppSettings["appSecret"];
				if (string.IsNullOrEmpty(appSecret))
				{
					appSecret = "";
				}
				ComFunction.ShowLog(string.Format("印章服务配置appId={0}", appId));
				long utctime = ComFunction.GetUTCTime();
				// The request carries the user, a UTC time and a token made from the app id and
				// secret with lifetime argument 120.
				string jwt = AlvorioServiceSecurity.Auth.TokenAuth.CreateToken(new AlvorioServiceSecurity.Util.Mac(appId, Encoding.UTF8.GetBytes(appSecret)), 120L);
				JObject requestBody = new JObject();
				JObject authObject = new JObject();
				authObject["user"] = appId;
				authObject["time"] = utctime;
				authObject["jwt"] = jwt;
				requestBody["auth"] = authObject;
				JObject dataObject = new JObject();
				dataObject["sn"] = certSN;
				requestBody["data"] = dataObject;
				string serverUrl = ConfigurationManager.AppSettings["BSSPlatformURL"];
				if (string.IsNullOrEmpty(serverUrl))
				{
					serverUrl = "http://localhost:8088/BSSPlatform";
				}
				ComFunction.ShowLog(string.Format("获取RA印章serverUrl={0}", serverUrl));
				JObject responseObject = JObject.Parse(this.HttpPostJson(serverUrl + "/api/getdzyzs", requestBody.ToString()));
				string statusCode = responseObject["status"]["code"].ToString();
				if (statusCode == "0")
				{
					string listJson = responseObject["data"]["list"].ToString();
					string picType = "";
					string picData = "";
					string sealName = "";
					JArray sealArray = JArray.Parse(listJson);
					if (sealArray.Count == 0)
					{
						ComFunction.ShowLog("印章集合个数为0");
						return "";
					}
					// Builds "type-name#…#data@…@" for each seal. Two seals give
					// "1-A#…#p1@…@810-B#…#p2" once the trailing separator is removed below.
					for (int i = 0; i < sealArray.Count; i++)
					{
						picType = sealArray[i]["pictype"].ToString();
						sealName = sealArray[i]["name"].ToString();
						picData = sealArray[i]["picdata"].ToString();
						sealList = sealList + picType + "-" + sealName + "#alvorio-zhengshi-niubi#" + picData + "@alvorio-zhengshi-niubi@";
					}
					sealList = sealList.Substring(0, sealList.Length - "@alvorio-zhengshi-niubi@".Length);
				}
				else
				{
					ComFunction.ShowLog(string.Format("未成功获取印章集合代码：{0}", statusCode));
					return "";
				}
				result = sealList;
			}
			catch (Exception ex)
			{
				ComFunction.ShowLog(string.Format("geterror:" + ex.ToString(), new object[0]));
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Posts request as JSON with a 3000 ms timeout and returns the response text, or null on
		/// any failure. Callers pass that null to JObject.Parse, which throws into their own catch
		/// blocks.
		/// </summary>
		private string HttpPostJson(string url, string request)
		{
			string result;
			try
			{
				// ServicePointManager settings are process-wide, so this callback and protocol set
				// apply to every later HTTP request in the process.
				ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CaSealProvider.ValidateServerCertificate);
				ServicePointManager.SecurityProtocol = (SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12);
				HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
				webRequest.Method = "POST";
				webRequest.Timeout = 3000;
				webRequest.ContentType = "application/json";
				// StreamWriter over a stream writes UTF-8 without a byte-order mark, so this byte
				// count matches what is actually sent.
				webRequest.ContentLength = (long)Encoding.UTF8.GetBytes(request).Length;
				StreamWriter requestWriter = new StreamWriter(webRequest.GetRequestStream());
				requestWriter.Write(request);
				requestWriter.Flush();
				HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
				string encodingName = webResponse.ContentEncoding;
				// The response's ContentEncoding value is used as a text-encoding name, defaulting
				// to UTF-8 when empty; a name that Encoding.GetEncoding rejects throws and gives
				// null.
				if (encodingName == null || encodingName.Length < 1)
				{
					encodingName = "UTF-8";
				}
				result = new StreamReader(webResponse.GetResponseStream(), Encoding.GetEncoding(encodingName)).ReadToEnd();
			}
			catch (Exception ex)
			{
				ComFunction.ShowLog("DTU:HttpPost Error:" + ex.ToString());
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Tries the cloud stamp with one fixed app id and secret pair, then with a second pair,
		/// and finally with credentials taken from sealParams. Each attempt runs only when the
		/// previous result lacks the entry delimiter. Any exception, such as too few parameter
		/// parts, gives "".
		/// </summary>
		public string GetSealFromCloudStamp(string certSN, string sealParams)
		{
			Form form = new Form();
			form.FormBorderStyle = FormBorderStyle.None;
			form.Location = new Point(-22000, -22000);
			form.StartPosition = FormStartPosition.Manual;
			form.ShowInTaskbar = false;
			form.Visible = true;
			try
			{
				AxZJGGZYPDFPlugInCtrl plugInCtrl = new AxZJGGZYPDFPlugInCtrl();
				plugInCtrl.Dock = DockStyle.Fill;
				plugInCtrl.Location = new Point(-22000, -22000);
				plugInCtrl.Name = "axZJGGZYPDFPlugInCtrl1";
				form.Controls.Add(plugInCtrl);
				string stampData = plugInCtrl.Ep_InitCloudStamp("YOUR_APP_ID", "YOUR_APP_SECRET", "", "", "");
				if (!this.IsStampResponseValid(stampData))
				{
					string retryData = plugInCtrl.Ep_InitCloudStamp("YOUR_APP_ID_2", "YOUR_APP_SECRET_2", "", "", "");
					ComFunction.ShowLog("云签章初始化返回:" + retryData);
					// A null second result leaves stampData as the first attempt's result.
					if (retryData != null)
					{
						stampData = retryData.ToString();
					}
					if (!this.IsStampResponseValid(stampData))
					{
						string[] paramParts = sealParams.Split(new char[]
						{
							'@'
						});
						string certUrl = "";
						// sealParams needs 8 or 9 '@' parts: parts 4 and 5 are the app id and
						// secret, 6 and 7 go to the stamp call, and a ninth part "https" selects
						// the secure endpoint. With the default "image" there is one part, so
						// paramParts[4] throws.
						if (paramParts.Length == 8)
						{
							certUrl = "http://10.70.106.4:8081/BSSPlatform/api/GetServerCert?A=JSZFW&S=" + paramParts[6];
						}
						else if (paramParts.Length == 9)
						{
							if (paramParts[8] == "https")
							{
								certUrl = "https://10.70.106.4:8082/BSSPlatform/api/GetServerCert?A=JSZFW&S=" + paramParts[6];
							}
							else
							{
								certUrl = "http://10.70.106.4:8081/BSSPlatform/api/GetServerCert?A=JSZFW&S=" + paramParts[6];
							}
						}
						plugInCtrl.Ep_InitOpenApiServer("{\"ip\":\"10.70.125.36\",\"port\":\"8080\",\"logLevel\":\"INFO\",\"signcertUrl\":\"" + certUrl + "\",\"APPID\":\"" + paramParts[4] + "\",\"SECRET\":\"" + paramParts[5] + "\"}");
						Thread.Sleep(500);
						stampData = plugInCtrl.Ep_InitCloudStamp(paramParts[4], paramParts[5], paramParts[6], paramParts[7], certSN);
						// Only this last attempt clears a result that lacks the delimiter; the
						// earlier attempts return whatever they got once it passes
						// IsStampResponseValid.
						if (!stampData.Contains("#alvorio-zhengshi-niubi#"))
						{
							stampData = "";
						}
					}
				}
				return stampData;
			}
			catch (Exception ex)
			{
				ComFunction.ShowLog("云签章调用异常:" + ex.ToString());
				return "";
			}
			finally
			{
				if (form != null)
				{
					form.Dispose();
				}
				form = null;
			}
		}

		/// <summary>
		/// A stamp response counts as valid only when it contains the entry delimiter; null throws.
		/// </summary>
		public bool IsStampResponseValid(string response)
		{
			if (!response.Contains("#alvorio-zhengshi-niubi#"))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Encoding.Default on .NET Framework is the machine's ANSI code page, so non-ASCII input
		/// hashes differently per locale. The 32-byte SM3 digest becomes a 44-character Base64
		/// string.
		/// </summary>
		private static string ComputeSm3Base64(string s)
		{
			byte[] inputBytes = Encoding.Default.GetBytes(s);
			SM3Digest sm3Digest = new SM3Digest();
			sm3Digest.BlockUpdate(inputBytes, 0, inputBytes.Length);
			byte[] hashBytes = new byte[sm3Digest.GetDigestSize()];
			sm3Digest.DoFinal(hashBytes, 0);
			return Convert.ToBase64String(hashBytes);
		}

		/// <summary>
		/// contentType is used as the HTTP method. The second SecurityProtocol assignment replaces
		/// the first, leaving TLS 1.0 to 1.2. Revocation checking and the connection limit of 100
		/// are also set process-wide. Any exception gives "".
		/// </summary>
		private static string SendRequest(string url, string param, string contentType = "POST")
		{
			try
			{
				ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CaSealProvider.ValidateServerCertificate);
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3;
				ServicePointManager.CheckCertificateRevocationList = true;
				ServicePointManager.DefaultConnectionLimit = 100;
				ServicePointManager.Expect100Continue = true;
				ServicePointManager.SecurityProtocol = (SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12);
				HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
				webRequest.Method = contentType;
				webRequest.ContentType = "application/json";
				// A GET request is sent with the form content type, and a body is written only
				// when param is non-empty.
				if (contentType.ToLower() == "get")
				{
					webRequest.ContentType = "application/x-www-form-urlencoded";
				}
				// A null proxy makes the request bypass any configured system proxy.
				webRequest.Proxy = null;
				webRequest.UserAgent = ".NET Framework Test Client";
				webRequest.Headers.Add("StrictTransportPolicy", "STS");
				if (!string.IsNullOrEmpty(param))
				{
					using (StreamWriter requestWriter = new StreamWriter(webRequest.GetRequestStream()))
					{
						requestWriter.Write(param);
						requestWriter.Flush();
						requestWriter.Close();
					}
				}
				using (StreamReader responseReader = new StreamReader(((HttpWebResponse)webRequest.GetResponse()).GetResponseStream()))
				{
					return responseReader.ReadToEnd();
				}
			}
			catch (Exception ex)
			{
				ComFunction.ShowLog("DTU:Token:" + ex.ToString());
				return "";
			}
		}

		/// <summary>
		/// Accepts a server certificate only when the platform reports no policy errors, which is
		/// the same outcome as the default validation.
		/// </summary>
		private static bool ValidateServerCertificate(object obj, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
		{
			return errors == SslPolicyErrors.None;
		}

		/// <summary>
		/// Returns the body of a 200 response as UTF-8 text, or "". GetResponse throws for error
		/// statuses, and that exception is written to the console. No timeout is set, so the
		/// HttpWebRequest default applies. The response is closed in finally.
		/// </summary>
		private static string HttpGet(string url)
		{
			HttpWebResponse webResponse = null;
			string result = "";
			try
			{
				HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
				webRequest.Method = "GET";
				webResponse = (HttpWebResponse)webRequest.GetResponse();
				if (webResponse.StatusCode == HttpStatusCode.OK)
				{
					using (StreamReader responseReader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8))
					{
						result = responseReader.ReadToEnd();
					}
				}
				return result;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.ToString());
			}
			finally
			{
				if (webResponse != null)
				{
					webResponse.Close();
				}
			}
			return result;
		}

		public class PairHolder
		{
			private string firstValue;

			private string secondValue;

			public string GetFirstValue()
			{
				return this.firstValue;
			}

			public void SetFirstValue(string value)
			{
				this.firstValue = value;
			}

			public string GetSecondValue()
			{
				return this.secondValue;
			}

			public void SetSecondValue(string value)
			{
				this.secondValue = value;
			}
		}

		/// <summary>
		/// Reads the QxIssuerServerUrl setting into appId and QxIssuerSign into appSecret when
		/// constructed.
		/// </summary>
		public class ConfigSettings
		{
			private string appId;

			private string appSecret;

			public ConfigSettings()
			{
				this.SetAppId(ConfigurationManager.AppSettings["QxIssuerServerUrl"]);
				this.SetAppSecret(ConfigurationManager.AppSettings["QxIssuerSign"]);
			}

			public string GetAppId()
			{
				return this.appId;
			}

			public void SetAppId(string value)
			{
				this.appId = value;
			}

			public string GetAppSecret()
			{
				return this.appSecret;
			}

			public void SetAppSecret(string value)
			{
				this.appSecret = value;
			}
		}

		/// <summary>
		/// Reads the Objectclsid2 setting, the same key EpClientJS uses as a control CLSID;
		/// CheckCertBySeCertRc uses this value as its request URL.
		/// </summary>
		public class SealServerConfig
		{
			private string certificateKey;

			public SealServerConfig()
			{
				this.certificateKey = ConfigurationManager.AppSettings["Objectclsid2"];
			}

			public string GetCertificateKey()
			{
				return this.certificateKey;
			}

			public void SetCertificateKey(string value)
			{
				this.certificateKey = value;
			}
		}

		/// <summary>
		/// Reads the QstCertCheckUrl setting as the URL prefix to which CheckCertByTokenUrl appends
		/// the certificate serial.
		/// </summary>
		public class TokenConfig
		{
			private string prefix;

			public TokenConfig()
			{
				this.prefix = ConfigurationManager.AppSettings["QstCertCheckUrl"];
			}

			public string GetPrefix()
			{
				return this.prefix;
			}

			public void SetPrefix(string value)
			{
				this.prefix = value;
			}
		}
	}
}
