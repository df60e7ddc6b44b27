/*
 * Builds one or more encrypted output files from the source files named in a string dictionary.
 * Create reads and checks its options and the needed certificates, then, for each output file,
 * writes header nodes, encrypts each source's data into the stream under a fresh session key,
 * wraps that key by the chosen scheme, and writes trailer nodes with signatures, hashes and
 * metadata. Output goes through one FileHelper whose Write stream and envelope Transform are set
 * before writing starts. Each finished file is then decrypted back through the CA and its hashes
 * compared with those computed while writing.
 */
namespace TbFileExport
{
	/// <summary>
	/// Keeps no state between calls: all working data is local to Create, and NewRandomHex is a
	/// stateless helper.
	/// </summary>
	internal class TbFileCreator : NorvoBex.TBFile.ICreateTBFile
	{
		/// <summary>
		/// Keeps the JIT from inlining Create. Create returns the first failed check as an error
		/// RtnMsg, or RtnMsg.Good once every output file is written and verified. Any exception,
		/// including a missing required key, is turned into an UnexpectedError result by the outer
		/// catch.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public NorvoBex.TBFile.RtnMsg Create(NorvoBex.CABase ca, System.Collections.Generic.Dictionary<string, string> parameters)
		{
			NorvoBex.ComFunction.LogParam(ca, parameters);
			// Reused for each validation result; a result whose RtnContent is non-empty is
			// returned at once.
			NorvoBex.TBFile.RtnMsg check;
			string tbrEncryptCert = "";
			string tbrSignCert = "";
			string zbrCertBase64 = "";
			string tbrCertPath = "";
			string certSn = "";
			NorvoBex.Bizlogic.FileHelper fileHelper = new NorvoBex.Bizlogic.FileHelper();
			// zbrCa and zxCa start as the caller's CA and are swapped for separate instances only
			// when a ZBR certificate or ZX certificate files are supplied.
			NorvoBex.CABase zbrCa = ca;
			NorvoBex.CABase zxCa = ca;
			string dataHash = "";
			// Raised later when the first source has a logo file; it is written into the envelope
			// attributes and decides whether logo hashes are verified at the end.
			System.Version toolsVersion = new System.Version(ResourceHost.StringTable.Get(2130706));
			string extraInfo = "";
			string extraInfoMode = "";
			string unitAttributeJson = "";
			string sealId = "";
			// Declared outside the try so the finally block can close the current stream after any
			// early return or exception.
			System.IO.FileStream outStream = null;
			try
			{
				NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2130716));
				NorvoBex.CABase.UpdateProgressBar(ResourceHost.StringTable.Get(2130740), 5m);
				// Indexing a required key throws KeyNotFoundException when it is absent, which the
				// outer catch turns into an UnexpectedError.
				string sourceFile = parameters[ResourceHost.StringTable.Get(2130776)];
				string sourceInfo = parameters[ResourceHost.StringTable.Get(2130802)];
				string extraSourceFile = "";
				if (parameters.ContainsKey(ResourceHost.StringTable.Get(2130826)))
				{
					extraSourceFile = parameters[ResourceHost.StringTable.Get(2130826)];
				}
				string zbrCertFile = "";
				// The default sign mode is replaced only if the key is present, even when its
				// value is empty.
				string signMode = ResourceHost.StringTable.Get(70514);
				if (parameters.ContainsKey(ResourceHost.StringTable.Get(2130854)))
				{
					signMode = parameters[ResourceHost.StringTable.Get(2130854)];
				}
				if (parameters.ContainsKey(ResourceHost.StringTable.Get(2130892)))
				{
					zbrCertFile = parameters[ResourceHost.StringTable.Get(2130892)];
				}
				if (parameters.ContainsKey(ResourceHost.StringTable.Get(2134114)))
				{
					sealId = parameters[ResourceHost.StringTable.Get(2134114)];
				}
				string markValue = "";
				if (parameters.ContainsKey(ResourceHost.StringTable.Get(2130912)))
				{
					markValue = parameters[ResourceHost.StringTable.Get(2130912)];
				}
				string signOrg = "";
				if (parameters.ContainsKey(ResourceHost.StringTable.Get(2130948)))
				{
					signOrg = parameters[ResourceHost.StringTable.Get(2130948)];
				}
				// Required; parsed case-insensitively. Enum.Parse also accepts a numeric string,
				// so an undefined number parses and later reaches the default branch of the
				// key-wrapping switch.
				NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType cryptType = (NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType)System.Enum.Parse(typeof(NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType), parameters[ResourceHost.StringTable.Get(2130970)], true);
				// SHA1 is kept when the hash-mode key is missing or empty; the chosen mode is used
				// for every string and file hash below.
				NorvoBex.AlvorioCAType.EpCreateTBFileHashMode hashMode = NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1;
				if (parameters.ContainsKey(ResourceHost.StringTable.Get(2130992)) && !string.IsNullOrEmpty(parameters[ResourceHost.StringTable.Get(2130992)]))
				{
					hashMode = (NorvoBex.AlvorioCAType.EpCreateTBFileHashMode)System.Enum.Parse(typeof(NorvoBex.AlvorioCAType.EpCreateTBFileHashMode), parameters[ResourceHost.StringTable.Get(2130992)], true);
				}
				// Required; selects the cipher for the source data (AES, SM4, or the triple-DES
				// default branch).
				NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm algorithm = (NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm)System.Enum.Parse(typeof(NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm), parameters[ResourceHost.StringTable.Get(2131008)], true);
				string sectionName = parameters[ResourceHost.StringTable.Get(2131030)];
				string envelopeValue = parameters[ResourceHost.StringTable.Get(92972)];
				string bidderUnitId = parameters[ResourceHost.StringTable.Get(93778)];
				string bidderUnitName = parameters[ResourceHost.StringTable.Get(93802)];
				string verifyValue = parameters[ResourceHost.StringTable.Get(93972)];
				string extValue = parameters[ResourceHost.StringTable.Get(94208)];
				string fileIndex = parameters[ResourceHost.StringTable.Get(94188)];
				string sectionCode = "";
				string keyStart = ResourceHost.StringTable.Get(94128);
				// Length of the session key in hex characters. Convert.ToInt32 throws on
				// non-numeric text, which ends in the outer catch.
				int skLength = 128;
				string pin = "";
				if (parameters.ContainsKey(ResourceHost.StringTable.Get(2131054)) && !string.IsNullOrEmpty(parameters[ResourceHost.StringTable.Get(2131054)]))
				{
					NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2131074));
					skLength = System.Convert.ToInt32(parameters[ResourceHost.StringTable.Get(2131054)]);
				}
				if (parameters.ContainsKey(ResourceHost.StringTable.Get(94108)) && !string.IsNullOrEmpty(parameters[ResourceHost.StringTable.Get(94108)]))
				{
					NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2131112));
					keyStart = parameters[ResourceHost.StringTable.Get(94108)];
				}
				// The PIN modes return PinMissing before any file is opened, so no output is
				// produced without a PIN.
				if (cryptType == NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType.TB_PIN || cryptType == NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType.TBAndPin)
				{
					if (!parameters.ContainsKey(ResourceHost.StringTable.Get(2131150)) || string.IsNullOrEmpty(parameters[ResourceHost.StringTable.Get(2131150)]))
					{
						return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.PinMissing, ResourceHost.StringTable.Get(2131164));
					}
					pin = parameters[ResourceHost.StringTable.Get(2131150)];
				}
				string zbrCaType = "";
				if (parameters.ContainsKey(ResourceHost.StringTable.Get(2131200)) && !string.IsNullOrEmpty(parameters[ResourceHost.StringTable.Get(2131200)]))
				{
					NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2131230));
					zbrCaType = parameters[ResourceHost.StringTable.Get(2131200)];
				}
				string zxCaType = "";
				if (parameters.ContainsKey(ResourceHost.StringTable.Get(2131278)) && !string.IsNullOrEmpty(parameters[ResourceHost.StringTable.Get(2131278)]))
				{
					NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2131308));
					zxCaType = parameters[ResourceHost.StringTable.Get(2131278)];
				}
				// Filled only when the ZX certificate key is present; an empty list makes the ZX
				// loops below run zero times.
				System.Collections.Generic.List<string> zxCertFiles = new System.Collections.Generic.List<string>();
				if (parameters.ContainsKey(ResourceHost.StringTable.Get(2131352)) && !string.IsNullOrEmpty(parameters[ResourceHost.StringTable.Get(2131352)]))
				{
					NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2131380));
					// Split keeps empty entries, so a doubled separator yields an empty path that
					// later fails File.Exists with ZxCertFileMissing.
					zxCertFiles.AddRange(parameters[ResourceHost.StringTable.Get(2131352)].Replace(NorvoBex.ComFunction.SPLITC, ResourceHost.StringTable.Get(86742)).Split(new char[]
					{
						'*'
					}));
				}
				// A bidder id containing SPLITC marks a multi-bidder file; this also changes which
				// text the envelope key is derived from.
				NorvoBex.AlvorioCAType.EpCreateTBFileBidderType bidderType = NorvoBex.AlvorioCAType.EpCreateTBFileBidderType.SINGLE;
				if (bidderUnitId.Contains(NorvoBex.ComFunction.SPLITC))
				{
					bidderType = NorvoBex.AlvorioCAType.EpCreateTBFileBidderType.MULTI;
				}
				if (parameters.ContainsKey(ResourceHost.StringTable.Get(2131426)) && !string.IsNullOrEmpty(parameters[ResourceHost.StringTable.Get(2131426)]))
				{
					sectionCode = parameters[ResourceHost.StringTable.Get(2131426)];
				}
				if (parameters.ContainsKey(ResourceHost.StringTable.Get(2131436)) && !string.IsNullOrEmpty(parameters[ResourceHost.StringTable.Get(2131436)]))
				{
					extraInfo = parameters[ResourceHost.StringTable.Get(2131436)];
				}
				if (parameters.ContainsKey(ResourceHost.StringTable.Get(2131454)) && !string.IsNullOrEmpty(parameters[ResourceHost.StringTable.Get(2131454)]))
				{
					extraInfoMode = parameters[ResourceHost.StringTable.Get(2131454)];
				}
				// The envelope transform encrypts only the summary envelope text near the end, not
				// the source data; it stays null when no envelope algorithm is given.
				System.Security.Cryptography.ICryptoTransform envelopeTransform = null;
				NorvoBex.AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm envelopeAlgorithm = NorvoBex.AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm.NONE;
				if (parameters.ContainsKey(ResourceHost.StringTable.Get(2131474)) && !string.IsNullOrEmpty(parameters[ResourceHost.StringTable.Get(2131474)]))
				{
					envelopeAlgorithm = (NorvoBex.AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm)System.Enum.Parse(typeof(NorvoBex.AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm), parameters[ResourceHost.StringTable.Get(2131474)], true);
					if (envelopeAlgorithm == NorvoBex.AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm.TripDes)
					{
						System.Security.Cryptography.TripleDESCryptoServiceProvider tripleDes = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
						// The key source is the MD5 hash text of the bidder id for a single
						// bidder, or of the section name for a multi-bidder file.
						string keySource = NorvoBex.ComFunction.HashString(bidderType == NorvoBex.AlvorioCAType.EpCreateTBFileBidderType.SINGLE ? bidderUnitId : sectionName, System.Text.Encoding.UTF8, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.MD5);
						// Hashing that text again with MD5 gives 16 bytes, which TripleDES takes
						// as a two-part key; ECB mode needs no IV.
						tripleDes.Key = NorvoBex.ComFunction.HashStringRtnByte(System.Text.Encoding.UTF8.GetBytes(keySource), NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.MD5);
						tripleDes.Mode = System.Security.Cryptography.CipherMode.ECB;
						envelopeTransform = tripleDes.CreateEncryptor();
					}
					else if (envelopeAlgorithm == NorvoBex.AlvorioCAType.EpCreateTBFileEnvelopeAlgorithm.SM4)
					{
						Sm4CryptoProvider sm4 = new Sm4CryptoProvider();
						// Same choice of source text as the triple-DES branch, but hashed with
						// SM3.
						string keySource = NorvoBex.ComFunction.HashString(bidderType == NorvoBex.AlvorioCAType.EpCreateTBFileBidderType.SINGLE ? bidderUnitId : sectionName, System.Text.Encoding.UTF8, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SM3);
						byte[] keyMaterial = NorvoBex.ComFunction.HashStringRtnByte(System.Text.Encoding.UTF8.GetBytes(keySource), NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SM3);
						byte[] key = new byte[16];
						byte[] iv = new byte[16];
						// The 32-byte SM3 output is split: bytes 0–15 become the SM4 key and bytes
						// 16–31 the CBC IV.
						System.Array.Copy(keyMaterial, key, 16);
						System.Array.Copy(keyMaterial, 16, iv, 0, 16);
						sm4.Key = key;
						sm4.IV = iv;
						sm4.Mode = System.Security.Cryptography.CipherMode.CBC;
						envelopeTransform = sm4.CreateEncryptor();
					}
				}
				// Both values are assigned before any write so FileHelper has them for every file;
				// IsEncrypt gets the enum's integer value as text.
				fileHelper.Transform = envelopeTransform;
				fileHelper.IsEncrypt = ((int)envelopeAlgorithm).ToString();
				string expectedUnitName = "";
				if (parameters.ContainsKey(ResourceHost.StringTable.Get(93830)) && !string.IsNullOrEmpty(parameters[ResourceHost.StringTable.Get(93830)]))
				{
					expectedUnitName = parameters[ResourceHost.StringTable.Get(93830)];
				}
				NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2131512));
				int orgCount = 0;
				System.Collections.Generic.List<NorvoBex.TBFile.OutFileBean> outFiles = new System.Collections.Generic.List<NorvoBex.TBFile.OutFileBean>();
				// Fills outFiles with the planned output files and their sources and sets
				// orgCount; a failed check is returned unchanged.
				check = NorvoBex.ComFunction.CheckOrgFileAndGetInfo(outFiles, sourceFile, extraSourceFile, sourceInfo, out orgCount);
				if (!check.IsGood)
				{
					return check;
				}
				// Assumes at least one output file with at least one source. A logo path on the
				// first source switches toolsVersion to the value that later turns on logo
				// verification.
				if (!string.IsNullOrEmpty(outFiles[0].orgs[0].LogoFilePath))
				{
					toolsVersion = new System.Version(ResourceHost.StringTable.Get(2131536));
				}
				NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2131546));
				// ZBR certificate checks run in order: the file exists, it loads, its DER form is
				// kept as Base64, the CA type is neither the rejected value nor empty, the CA
				// initialises, and the certificate qualifies.
				if (NorvoBex.AlvorioCAType.IsNeedZBRCert(cryptType))
				{
					if (!System.IO.File.Exists(zbrCertFile))
					{
						return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.ZbrCertFileMissing, ResourceHost.StringTable.Get(2131572) + zbrCertFile);
					}
					System.Security.Cryptography.X509Certificates.X509Certificate2 zbrCert = NorvoBex.ComFunction.GetCertFromFile(zbrCertFile);
					if (zbrCert == null)
					{
						return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.ZbrCertInvalid, ResourceHost.StringTable.Get(2131594));
					}
					zbrCertBase64 = System.Convert.ToBase64String(zbrCert.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Cert));
					if (zbrCaType.Equals(ResourceHost.StringTable.Get(87016)))
					{
						NorvoBex.ComFunction.ShowLog(string.Format(ResourceHost.StringTable.Get(2131636), zbrCert.Issuer, zbrCa.GetType().ToString()));
						return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.ZbrCaInitFailed, ResourceHost.StringTable.Get(2131702));
					}
					if (zbrCaType.Equals(""))
					{
						return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.ZbrCaInitFailed, ResourceHost.StringTable.Get(2134128));
					}
					// int.Parse throws on non-numeric text, which the outer catch reports as
					// UnexpectedError.
					zbrCa = AlvoRioCA.GetCAInstance(int.Parse(zbrCaType));
					// CAInit returns 0 on failure.
					if (zbrCa.CAInit(-1) == 0)
					{
						return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.ZbrCaInitFailed, ResourceHost.StringTable.Get(2131702));
					}
					check = NorvoBex.ComFunction.IsQualificationEncryCert(zbrCa, zbrCert);
					// A non-empty RtnContent means the certificate was rejected; a prefix is added
					// before the result is returned.
					if (check != null && check.RtnContent != "")
					{
						check.RtnContent = ResourceHost.StringTable.Get(86542) + check.RtnContent;
						return check;
					}
				}
				NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2131784));
				// The same condition guards signing and the certificate nodes further down, so all
				// three must stay in step or the nodes would disagree with the loaded
				// certificates.
				if (NorvoBex.AlvorioCAType.IsNeedTBRCert(cryptType) || signMode.Equals(ResourceHost.StringTable.Get(11968)))
				{
					tbrEncryptCert = ca.GetCertEncrypt();
					tbrSignCert = ca.GetCertConext();
					NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2131870) + tbrSignCert);
					// The encryption certificate, with its head and tail removed, is saved under
					// the startup folder on every call. GetEncryptSK later reads it through
					// tbrCertPath.
					string certDirectory = System.Windows.Forms.Application.StartupPath + ResourceHost.StringTable.Get(85794);
					tbrCertPath = certDirectory + ResourceHost.StringTable.Get(2131892);
					if (!System.IO.Directory.Exists(certDirectory))
					{
						System.IO.Directory.CreateDirectory(certDirectory);
					}
					// A certificate text that cannot be parsed throws here and ends in the outer
					// catch.
					System.Security.Cryptography.X509Certificates.X509Certificate2 signCert = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.UTF8.GetBytes(tbrSignCert));
					System.IO.File.WriteAllText(tbrCertPath, NorvoBex.ComFunction.RemoveCertHeadTail(tbrEncryptCert));
					System.Security.Cryptography.X509Certificates.X509Certificate2 encryptCert = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.UTF8.GetBytes(tbrEncryptCert));
					check = NorvoBex.ComFunction.IsQualificationEncryCert(ca, encryptCert);
					if (check != null && check.RtnContent != "")
					{
						check.RtnContent = ResourceHost.StringTable.Get(2131918) + check.RtnContent;
						return check;
					}
					certSn = ca.GetCertSN();
					// Compared only when the CA asks for it; a string-table separator is stripped
					// and case ignored on both sides.
					if (ca.IsNeedCheckGetCertSN() && !signCert.SerialNumber.Replace(ResourceHost.StringTable.Get(86252), "").ToUpper().Equals(certSn.Replace(ResourceHost.StringTable.Get(86252), "").ToUpper()))
					{
						return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.CertSerialMismatch, ResourceHost.StringTable.Get(2131942));
					}
					// The signing and encryption certificates must carry exactly the same subject.
					if (!encryptCert.Subject.Equals(signCert.Subject))
					{
						return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.CertSubjectMismatch, string.Format(ResourceHost.StringTable.Get(86298), signCert.Subject, encryptCert.Subject));
					}
				}
				else
				{
					NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2132026));
				}
				// An empty ZX CA type with certificate files present makes int.Parse("") throw,
				// giving UnexpectedError.
				if (zxCertFiles != null && zxCertFiles.Count > 0)
				{
					zxCa = AlvoRioCA.GetCAInstance(int.Parse(zxCaType));
					if (zxCa.CAInit(-1) == 0)
					{
						return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.ZxCaInitFailed, ResourceHost.StringTable.Get(2132054));
					}
					foreach (string zxCertFile in zxCertFiles)
					{
						if (!System.IO.File.Exists(zxCertFile))
						{
							return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.ZxCertFileMissing, ResourceHost.StringTable.Get(2132084) + zxCertFile);
						}
						NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2134220));
						// Every ZX file must exist, but its certificate is loaded and checked only
						// when the ZX CA requires it.
						if (zxCa.IsNeedCheckCertEncrypt())
						{
							System.Security.Cryptography.X509Certificates.X509Certificate2 zxCert = NorvoBex.ComFunction.GetCertFromFile(zxCertFile);
							if (zxCert == null)
							{
								return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.ZxCertInvalid, ResourceHost.StringTable.Get(2132112) + zxCertFile);
							}
							check = NorvoBex.ComFunction.IsQualificationEncryCert(zxCa, zxCert);
							if (check != null && check.RtnContent != "")
							{
								check.RtnContent = ResourceHost.StringTable.Get(2132154) + check.RtnContent;
								return check;
							}
						}
						NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2134242));
					}
				}
				NorvoBex.CABase.UpdateProgressBar(ResourceHost.StringTable.Get(2132178), 10m);
				// One pass per output file; each pass opens, fills, closes and then verifies its
				// own file before the next begins.
				for (int i = 0; i < outFiles.Count; i++)
				{
					NorvoBex.TBFile.OutFileBean outFile = outFiles[i];
					NorvoBex.ComFunction.ShowLog(string.Format(ResourceHost.StringTable.Get(2132214), outFile.OutFilePath));
					// FileMode.Create overwrites an existing file; outStream always holds the
					// current file so finally can close it.
					outStream = System.IO.File.Open(outFile.OutFilePath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
					fileHelper.Write = outStream;
					// Created lazily by the first source's cipher branch and fed every source's
					// data plus the separators between them. If a file has no sources it stays
					// null, and reading hash.Hash below throws.
					System.Security.Cryptography.HashAlgorithm hash = null;
					// Fixed opening text; every node written afterwards depends on this order.
					fileHelper.WriteFileStr(ResourceHost.StringTable.Get(2132234));
					if (!string.IsNullOrEmpty(markValue))
					{
						fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(92942), sectionName, new System.Collections.Generic.Dictionary<string, string>
						{
							{
								ResourceHost.StringTable.Get(2132446),
								markValue
							}
						}, true);
					}
					else
					{
						fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(92942), sectionName, null, true);
					}
					// Enum values are written as their integers, e.g. hashMode SHA1 as its numeric
					// value, not its name.
					System.Collections.Generic.Dictionary<string, string> envelopeAttributes = new System.Collections.Generic.Dictionary<string, string>();
					envelopeAttributes.Add(ResourceHost.StringTable.Get(2132456), ((int)algorithm).ToString());
					envelopeAttributes.Add(ResourceHost.StringTable.Get(2132464), ((int)cryptType).ToString());
					envelopeAttributes.Add(ResourceHost.StringTable.Get(2132472), ((int)hashMode).ToString());
					envelopeAttributes.Add(ResourceHost.StringTable.Get(2132488), ((int)bidderType).ToString());
					// ToString(2) keeps only major and minor, so a version of 1.2.3 is written as
					// "1.2".
					envelopeAttributes.Add(ResourceHost.StringTable.Get(2132496), toolsVersion.ToString(2));
					envelopeAttributes.Add(ResourceHost.StringTable.Get(2132504), orgCount.ToString());
					// The section code is always added, even when empty; the sign organisation
					// only when given.
					envelopeAttributes.Add(ResourceHost.StringTable.Get(2131426), sectionCode);
					if (!string.IsNullOrEmpty(signOrg))
					{
						envelopeAttributes.Add(ResourceHost.StringTable.Get(2132512), signOrg);
					}
					fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(92972), envelopeValue, envelopeAttributes, false);
					// certSn stays empty when no TBR certificate was loaded.
					fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(93032), certSn, null, true);
					// Extra info must be a JSON object. A parse failure is only logged, and the
					// file continues without the extra nodes.
					if (!extraInfo.Equals(""))
					{
						try
						{
							Newtonsoft.Json.Linq.JObject extraJson = Newtonsoft.Json.Linq.JObject.Parse(extraInfo);
							// With no mode, the whole JSON text goes into one node, and the last
							// WriteXMLNode argument depends on whether a given property exists.
							if (extraInfoMode.Equals(""))
							{
								if (extraJson[ResourceHost.StringTable.Get(2132534)] != null)
								{
									fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(2132446), extraInfo, null, true);
								}
								else
								{
									fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(2132446), extraInfo, null, false);
								}
							}
							else if (extraInfoMode.Equals(ResourceHost.StringTable.Get(2132556)))
							{
								// In this mode nothing is written here; the JSON becomes
								// attributes of the unit-name node further down.
								unitAttributeJson = extraInfo;
							}
							else
							{
								// Otherwise each top-level property becomes its own node, and
								// properties with empty names are skipped.
								foreach (Newtonsoft.Json.Linq.JProperty property in extraJson.Properties())
								{
									if (!property.Name.ToString().Equals(""))
									{
										fileHelper.WriteXMLNode(property.Name.ToString(), property.Value.ToString(), null, true);
									}
								}
							}
						}
						catch (System.Exception)
						{
							NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2132580));
						}
					}
					NorvoBex.ComFunction.ShowLog(string.Format(ResourceHost.StringTable.Get(2132604), new object[0]));
					fileHelper.WriteFileStr(ResourceHost.StringTable.Get(93118));
					// notLast is false only for the final source, which controls where FileSplit
					// separators go in the key list, the hash list and the data.
					for (int j = 0; j < outFile.orgs.Count; j++)
					{
						NorvoBex.TBFile.OrgSingleFileBean org = outFile.orgs[j];
						bool notLast = j < outFile.orgs.Count - 1;
						// A caller-supplied key, when present, is used unchanged for every source
						// of every output file.
						if (parameters.ContainsKey(ResourceHost.StringTable.Get(2132648)) && !string.IsNullOrEmpty(parameters[ResourceHost.StringTable.Get(2132648)]))
						{
							NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2132670));
							org.Sk = parameters[ResourceHost.StringTable.Get(2132648)];
						}
						else
						{
							// Appends 32 random hex characters per round until the length is
							// reached, then trims. For example, skLength 100 runs rounds k=0..3
							// (0, 32, 64, 96 < 100), giving 128 characters cut to 100.
							for (int k = 0; k * 32 < skLength; k++)
							{
								org.Sk = org.Sk + NewRandomHex();
							}
							org.Sk = org.Sk.Substring(0, skLength);
						}
						// The hash of the plain key goes into the summary node.
						org.SkHash = NorvoBex.ComFunction.HashString(org.Sk, System.Text.Encoding.UTF8, hashMode);
						NorvoBex.ComFunction.ShowLog(string.Format(ResourceHost.StringTable.Get(2132700), j, cryptType.ToString()));
						string innerSk;
						// Wraps the session key by the chosen scheme. Each certificate step
						// returns at once on an empty result, and where a decryption test is made
						// its result must equal the value that was encrypted.
						switch (cryptType)
						{
						// NONE stores the key in plain text.
						case NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType.NONE:
							org.EncryptSK = org.Sk;
							break;
						case NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType.TB:
							org.EncryptSK = ca.GetEncryptSK(org.Sk, tbrCertPath);
							if (string.IsNullOrEmpty(org.EncryptSK))
							{
								return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.TbrEncryptFailed, ResourceHost.StringTable.Get(2132750));
							}
							NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2132770) + tbrCertPath);
							// The test decryption runs only when the CA asks for it.
							if (ca.IsNeedTestDecrypt() && ca.GetDecryptSK(org.EncryptSK) != org.Sk)
							{
								return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.TestDecryptFailed, ResourceHost.StringTable.Get(2134268));
							}
							break;
						// ZB uses the ZBR certificate alone and does no test decryption.
						case NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType.ZB:
							org.EncryptSK = zbrCa.GetEncryptSK(org.Sk, zbrCertFile);
							if (string.IsNullOrEmpty(org.EncryptSK))
							{
								return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.ZbrEncryptFailed, ResourceHost.StringTable.Get(2132808));
							}
							NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2132828) + zbrCertFile);
							break;
						case NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType.TB_ZB:
							innerSk = ca.GetEncryptSK(org.Sk, tbrCertPath);
							if (string.IsNullOrEmpty(innerSk))
							{
								return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.TbrEncryptFailed, ResourceHost.StringTable.Get(2132750));
							}
							NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2132770) + tbrCertPath);
							if (ca.IsNeedTestDecrypt() && ca.GetDecryptSK(innerSk) != org.Sk)
							{
								return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.TestDecryptFailed, ResourceHost.StringTable.Get(2134314));
							}
							// In the two-layer modes, the hash of the inner ciphertext is kept so
							// that layer can be checked after the outer one is removed.
							org.LastButOneEncryHash = NorvoBex.ComFunction.HashString(innerSk, System.Text.Encoding.UTF8, hashMode);
							org.EncryptSK = zbrCa.GetEncryptSK(innerSk, zbrCertFile);
							if (string.IsNullOrEmpty(org.EncryptSK))
							{
								return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.ZbrEncryptFailed, ResourceHost.StringTable.Get(2132808));
							}
							NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2132848) + zbrCertFile);
							break;
						// ZB_TB reverses TB_ZB: ZBR inside, TBR outside; the test decryption
						// therefore compares against innerSk.
						case NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType.ZB_TB:
							innerSk = zbrCa.GetEncryptSK(org.Sk, zbrCertFile);
							if (string.IsNullOrEmpty(innerSk))
							{
								return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.ZbrEncryptFailed, ResourceHost.StringTable.Get(2132808));
							}
							NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2132848) + zbrCertFile);
							org.LastButOneEncryHash = NorvoBex.ComFunction.HashString(innerSk, System.Text.Encoding.UTF8, hashMode);
							org.EncryptSK = ca.GetEncryptSK(innerSk, tbrCertPath);
							if (string.IsNullOrEmpty(org.EncryptSK))
							{
								return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.TbrEncryptFailed, ResourceHost.StringTable.Get(2132750));
							}
							NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2132770) + tbrCertPath);
							if (ca.IsNeedTestDecrypt() && ca.GetDecryptSK(org.EncryptSK) != innerSk)
							{
								return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.TestDecryptFailed, ResourceHost.StringTable.Get(2134314));
							}
							break;
						// The result is TBR(ZBR(sk)) followed, for each ZX file, by SPLITC and
						// TBR(ZX(sk)). With two ZX files that is three parts. The ZX layers wrap
						// the plain key, not innerSk, and the test decryptions here run
						// unconditionally.
						case NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType.ZBAndZX_TB:
						{
							innerSk = zbrCa.GetEncryptSK(org.Sk, zbrCertFile);
							if (string.IsNullOrEmpty(innerSk))
							{
								return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.ZbrEncryptFailed, ResourceHost.StringTable.Get(2132808));
							}
							NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2132848) + zbrCertFile);
							string combinedSk = ca.GetEncryptSK(innerSk, tbrCertPath);
							if (string.IsNullOrEmpty(combinedSk))
							{
								return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.TbrEncryptFailed, ResourceHost.StringTable.Get(2132750));
							}
							NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2132770) + tbrCertPath);
							if (ca.GetDecryptSK(combinedSk) != innerSk)
							{
								return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.TestDecryptFailed, ResourceHost.StringTable.Get(2134354));
							}
							foreach (string zxCertFile in zxCertFiles)
							{
								string zxSk = zxCa.GetEncryptSK(org.Sk, zxCertFile);
								if (string.IsNullOrEmpty(zxSk))
								{
									return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.ZxEncryptFailed, ResourceHost.StringTable.Get(2132886));
								}
								NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2132906) + zxCertFile);
								string wrappedZxSk = ca.GetEncryptSK(zxSk, tbrCertPath);
								if (string.IsNullOrEmpty(wrappedZxSk))
								{
									return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.TbrEncryptFailed, ResourceHost.StringTable.Get(2132750));
								}
								NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2132770) + tbrCertPath);
								if (ca.GetDecryptSK(wrappedZxSk) != zxSk)
								{
									return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.TestDecryptFailed, ResourceHost.StringTable.Get(2134314));
								}
								// No separator is added when the ZX list is empty, so the result
								// is then just the first part.
								combinedSk = combinedSk + NorvoBex.ComFunction.SPLITC + wrappedZxSk;
							}
							org.EncryptSK = combinedSk;
							break;
						}
						// Unlike ZBAndZX_TB, each ZX certificate wraps the ZBR ciphertext, and the
						// ZBR ciphertext itself is not stored. Two ZX files give ZX1(ZBR(sk))
						// SPLITC ZX2(ZBR(sk)).
						case NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType.ZBAndZX:
							innerSk = zbrCa.GetEncryptSK(org.Sk, zbrCertFile);
							if (string.IsNullOrEmpty(innerSk))
							{
								return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.ZbrEncryptFailed, ResourceHost.StringTable.Get(2132808));
							}
							NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2132848) + zbrCertFile);
							foreach (string zxCertFile in zxCertFiles)
							{
								if (!string.IsNullOrEmpty(org.EncryptSK))
								{
									org.EncryptSK += NorvoBex.ComFunction.SPLITC;
								}
								// The result is appended before its emptiness check, but an empty
								// result returns at once, so the partial value is never used.
								string zxSk = zxCa.GetEncryptSK(innerSk, zxCertFile);
								org.EncryptSK += zxSk;
								if (string.IsNullOrEmpty(zxSk))
								{
									return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.ZxEncryptFailed, ResourceHost.StringTable.Get(2132886));
								}
								NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2132906) + zxCertFile);
							}
							break;
						// The key is DES-encrypted with the PIN checked earlier.
						case NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType.TB_PIN:
							org.EncryptSK = NorvoBex.ComFunction.DESStrNoIv(org.Sk, pin);
							break;
						// Each ZX certificate wraps the plain key directly; the parts are joined
						// with SPLITC.
						case NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType.ZX:
							foreach (string zxCertFile in zxCertFiles)
							{
								if (!string.IsNullOrEmpty(org.EncryptSK))
								{
									org.EncryptSK += NorvoBex.ComFunction.SPLITC;
								}
								string zxSk = zxCa.GetEncryptSK(org.Sk, zxCertFile);
								org.EncryptSK += zxSk;
								if (string.IsNullOrEmpty(zxSk))
								{
									return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.ZxEncryptFailed, ResourceHost.StringTable.Get(2132886));
								}
								NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2132906) + zxCertFile);
							}
							break;
						// Both the certificate-wrapped key and the PIN-wrapped key are round-trip
						// tested, then wrapped in three fixed string-table pieces.
						case NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType.TBAndPin:
						{
							string certSk = ca.GetEncryptSK(org.Sk, tbrCertPath);
							if (string.IsNullOrEmpty(certSk))
							{
								return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.TbrEncryptFailed, ResourceHost.StringTable.Get(2132750));
							}
							NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2132770) + tbrCertPath);
							if (ca.IsNeedTestDecrypt() && ca.GetDecryptSK(certSk) != org.Sk)
							{
								return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.TestDecryptFailed, ResourceHost.StringTable.Get(2134268));
							}
							string pinSk = NorvoBex.ComFunction.DESStrNoIv(org.Sk, pin);
							if (NorvoBex.ComFunction.DESDeStrNoIv(pinSk, pin) != org.Sk)
							{
								return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.PinEncryptFailed, ResourceHost.StringTable.Get(2132944));
							}
							org.EncryptSK = ResourceHost.StringTable.Get(2132988) + certSk + ResourceHost.StringTable.Get(2133040) + pinSk + ResourceHost.StringTable.Get(2133112);
							break;
						}
						default:
							return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.UnsupportedCryptType, ResourceHost.StringTable.Get(2133142));
						}
						// Keys and inner hashes are joined with FileSplit between sources. Three
						// sources give A FS B FS C. Schemes that set no inner hash still add
						// separators, so with several sources the hash list is not empty.
						if (notLast)
						{
							outFile.TotalEncryptSK = outFile.TotalEncryptSK + org.EncryptSK + NorvoBex.ComFunction.FileSplit;
							outFile.TotalLastEncryptHash = outFile.TotalLastEncryptHash + org.LastButOneEncryHash + NorvoBex.ComFunction.FileSplit;
						}
						else
						{
							outFile.TotalEncryptSK += org.EncryptSK;
							outFile.TotalLastEncryptHash += org.LastButOneEncryHash;
						}
						NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2133166) + outFile.TotalEncryptSK + ResourceHost.StringTable.Get(85874) + outFile.TotalLastEncryptHash);
						NorvoBex.CABase.UpdateProgressBar(string.Format(ResourceHost.StringTable.Get(2133182), j + 1), 20m);
						// The file hashes are computed by reading the source files again, apart
						// from the running data hash.
						org.OrgFileHash = NorvoBex.ComFunction.HashFile(org.FilePath, hashMode);
						if (!string.IsNullOrEmpty(org.LogoFilePath))
						{
							org.LogoFileHash = NorvoBex.ComFunction.HashFile(org.LogoFilePath, hashMode);
						}
						// Every source gets a new cipher keyed from its own session key; the
						// transform is disposed once that source's data is written.
						switch (algorithm)
						{
						case NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm.AES:
						{
							// Rfc2898DeriveBytes with an 8-byte all-zero salt and its default
							// iteration count. Successive GetBytes calls continue one stream, so
							// the key is bytes 0–15 and the IV bytes 16–31.
							System.Security.Cryptography.Rfc2898DeriveBytes deriveBytes = new System.Security.Cryptography.Rfc2898DeriveBytes(org.Sk, new byte[8]);
							System.Security.Cryptography.RijndaelManaged rijndaelManaged = new System.Security.Cryptography.RijndaelManaged();
							rijndaelManaged.Key = deriveBytes.GetBytes(16);
							rijndaelManaged.Mode = System.Security.Cryptography.CipherMode.CBC;
							rijndaelManaged.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
							rijndaelManaged.IV = deriveBytes.GetBytes(16);
							// The first source's branch picks the running hash type (SHA1 here,
							// SM3 for SM4); later sources reuse it.
							if (hash == null)
							{
								hash = System.Security.Cryptography.SHA1.Create();
							}
							using (System.Security.Cryptography.ICryptoTransform transform = rijndaelManaged.CreateEncryptor())
							{
								NorvoBex.ComFunction.ProcessOneOrgFileForData(org, outStream, hash, j, notLast, transform);
							}
							break;
						}
						case NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm.SM4:
						{
							byte[] salt = new byte[8];
							KeyDeriver keyDeriver = new KeyDeriver();
							// Derives 32 bytes from the key with SM3, 1000 iterations and an
							// 8-byte zero salt, then splits them 16/16 into key and IV.
							byte[] keyMaterial = keyDeriver.DeriveKey(System.Text.Encoding.UTF8.GetBytes(org.Sk), salt, 1000, 32, new Org.BouncyCastle.Crypto.Digests.SM3Digest());
							byte[] key = new byte[16];
							byte[] iv = new byte[16];
							System.Array.Copy(keyMaterial, key, 16);
							System.Array.Copy(keyMaterial, 16, iv, 0, 16);
							Sm4CryptoProvider sm4 = new Sm4CryptoProvider();
							sm4.Key = key;
							sm4.Mode = System.Security.Cryptography.CipherMode.CBC;
							sm4.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
							sm4.IV = iv;
							if (hash == null)
							{
								hash = Sm3HashFactory.Create();
							}
							using (System.Security.Cryptography.ICryptoTransform transform = sm4.CreateEncryptor())
							{
								NorvoBex.ComFunction.ProcessOneOrgFileForData(org, outStream, hash, j, notLast, transform);
							}
							break;
						}
						// Any algorithm other than AES or SM4 lands here, using triple DES.
						default:
						{
							// CryptDeriveKey takes its algorithm names from the string table; key
							// size 0 leaves the size to the derivation.
							System.Security.Cryptography.PasswordDeriveBytes passwordDeriveBytes = new System.Security.Cryptography.PasswordDeriveBytes(org.Sk, new byte[8]);
							byte[] key = passwordDeriveBytes.CryptDeriveKey(ResourceHost.StringTable.Get(97392), ResourceHost.StringTable.Get(70614), 0, new byte[8]);
							System.Security.Cryptography.TripleDESCryptoServiceProvider tripleDes = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
							tripleDes.Key = key;
							tripleDes.Mode = System.Security.Cryptography.CipherMode.CBC;
							tripleDes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
							// The IV is all zeros.
							tripleDes.IV = new byte[8];
							if (hash == null)
							{
								hash = System.Security.Cryptography.SHA1.Create();
							}
							using (System.Security.Cryptography.ICryptoTransform transform = tripleDes.CreateEncryptor())
							{
								NorvoBex.ComFunction.ProcessOneOrgFileForData(org, outStream, hash, j, notLast, transform);
							}
							break;
						}
						}
						// Separator bytes go into the running hash before they are written, so the
						// data hash covers the same bytes as the file body.
						if (notLast)
						{
							byte[] bytes = System.Text.Encoding.UTF8.GetBytes(NorvoBex.ComFunction.FileSplit);
							hash.TransformBlock(bytes, 0, bytes.Length, bytes, 0);
							fileHelper.WriteFileStr(NorvoBex.ComFunction.FileSplit);
						}
					}
					// Fixed closing text after the last source's data.
					fileHelper.WriteFileStr(ResourceHost.StringTable.Get(93276));
					System.Text.StringBuilder hashBuilder = new System.Text.StringBuilder();
					// HashAlgorithm.Hash throws unless a final block has been processed, and this
					// method never calls TransformFinalBlock itself, so it relies on the last
					// ProcessOneOrgFileForData call (notLast false) to do so. Each byte is
					// formatted with a string-table format and appended.
					for (int l = 0; l < hash.Hash.Length; l++)
					{
						hashBuilder.Append(hash.Hash[l].ToString(ResourceHost.StringTable.Get(85688)));
					}
					dataHash = hashBuilder.ToString();
					NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2133236) + dataHash);
					NorvoBex.CABase.UpdateProgressBar(string.Format(ResourceHost.StringTable.Get(2133262), new object[0]), 92m);
					NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(93356));
					if (NorvoBex.AlvorioCAType.IsNeedTBRCert(cryptType) || signMode.Equals(ResourceHost.StringTable.Get(11968)))
					{
						// Each source's file hash is signed, not the data hash. Three sources give
						// S0 FS S1 FS S2.
						outFile.TBFileDigitalSignal = ca.SignData(outFile.orgs[0].OrgFileHash, 0);
						// Only the first signature is checked for emptiness, and an empty one is
						// accepted when cryptType is NONE.
						if (string.IsNullOrEmpty(outFile.TBFileDigitalSignal) && cryptType != NorvoBex.AlvorioCAType.EpCreateTBFileSKCryptType.NONE)
						{
							return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.SignFailed, ResourceHost.StringTable.Get(2133308));
						}
						for (int m = 1; m < outFile.orgs.Count; m++)
						{
							outFile.TBFileDigitalSignal = outFile.TBFileDigitalSignal + NorvoBex.ComFunction.FileSplit + ca.SignData(outFile.orgs[m].OrgFileHash, 0);
						}
					}
					else
					{
						outFile.TBFileDigitalSignal = "";
					}
					fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(93494), outFile.TBFileDigitalSignal, null, false);
					// The hash covers the joined signature text exactly as written in the node
					// before it.
					string signalHash = NorvoBex.ComFunction.HashString(outFile.TBFileDigitalSignal, System.Text.Encoding.UTF8, hashMode);
					fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(93536), signalHash, null, false);
					// The CA-type attribute is added only when a ZBR certificate was loaded;
					// otherwise the node is written with an empty value.
					if (NorvoBex.AlvorioCAType.IsNeedZBRCert(cryptType))
					{
						fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(93588), zbrCertBase64, new System.Collections.Generic.Dictionary<string, string>
						{
							{
								ResourceHost.StringTable.Get(2133328),
								zbrCa.CAType().ToString()
							}
						}, true);
					}
					else
					{
						fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(93588), zbrCertBase64, null, true);
					}
					// Same condition as the signing block, so the TBR encryption certificate gets
					// a CA-type attribute only when it was loaded.
					if (NorvoBex.AlvorioCAType.IsNeedTBRCert(cryptType) || signMode.Equals(ResourceHost.StringTable.Get(11968)))
					{
						fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(93630), tbrEncryptCert, new System.Collections.Generic.Dictionary<string, string>
						{
							{
								ResourceHost.StringTable.Get(2133328),
								ca.CAType().ToString()
							}
						}, true);
					}
					else
					{
						fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(93630), tbrEncryptCert, null, true);
					}
					// The seal id is DES-encrypted with the bidder id as key and attached as an
					// attribute of the signing-certificate node.
					if (!string.IsNullOrEmpty(sealId))
					{
						string encryptedSealId = NorvoBex.ComFunction.DESStrNoIv(sealId, bidderUnitId);
						fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(93672), tbrSignCert, new System.Collections.Generic.Dictionary<string, string>
						{
							{
								ResourceHost.StringTable.Get(2134406),
								encryptedSealId
							}
						}, true);
					}
					else
					{
						fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(93672), tbrSignCert, null, true);
					}
					// The inner-hash list goes into an attribute only when it is non-empty.
					if (string.IsNullOrEmpty(outFile.TotalLastEncryptHash))
					{
						fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(93700), outFile.TotalEncryptSK, null, false);
					}
					else
					{
						fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(93700), outFile.TotalEncryptSK, new System.Collections.Generic.Dictionary<string, string>
						{
							{
								ResourceHost.StringTable.Get(2134416),
								outFile.TotalLastEncryptHash
							}
						}, false);
					}
					// The hash covers the whole joined key list, separators included.
					string encryptSkHash = NorvoBex.ComFunction.HashString(outFile.TotalEncryptSK, System.Text.Encoding.UTF8, hashMode);
					fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(93734), encryptSkHash, null, false);
					fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(93778), bidderUnitId, null, true);
					fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(93802), bidderUnitName, null, true);
					string certUnitName = ca.GetCertUnitName();
					// Fails only when neither name contains the other. For example, an expected
					// "North Works" against a certificate name "North Works Ltd" passes. An empty
					// certificate name always passes, because every string contains "".
					if (!expectedUnitName.Equals("") && !certUnitName.Contains(expectedUnitName) && !expectedUnitName.Contains(certUnitName))
					{
						return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.UnitNameMismatch, string.Format(ResourceHost.StringTable.Get(2133364), expectedUnitName, certUnitName));
					}
					// An empty certificate name is replaced by the expected one before the node is
					// written.
					if (string.IsNullOrEmpty(certUnitName) && !string.IsNullOrEmpty(expectedUnitName))
					{
						certUnitName = expectedUnitName;
					}
					if (string.IsNullOrEmpty(unitAttributeJson))
					{
						fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(93830), certUnitName, null, true);
					}
					else
					{
						// This text already parsed once in the extra-info block, since it is
						// stored only after a successful parse.
						Newtonsoft.Json.Linq.JObject unitJson = Newtonsoft.Json.Linq.JObject.Parse(unitAttributeJson);
						System.Collections.Generic.Dictionary<string, string> unitAttributes = new System.Collections.Generic.Dictionary<string, string>();
						foreach (Newtonsoft.Json.Linq.JProperty property in unitJson.Properties())
						{
							string name = property.Name;
							string value = property.Value.ToString();
							unitAttributes.Add(name, value);
						}
						fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(93830), certUnitName, unitAttributes, false);
					}
					// The one creation time is reused in three later hashes, so all of them bind
					// to the same value as the time node.
					System.DateTime now = System.DateTime.Now;
					string createTime = now.ToString(ResourceHost.StringTable.Get(93850));
					fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(93892), createTime, null, false);
					string hashSource = "";
					// The machine key comes from the parameter whenever its key exists, even with
					// an empty value; otherwise it comes from the CA.
					if (parameters.ContainsKey(ResourceHost.StringTable.Get(93916)))
					{
						hashSource = parameters[ResourceHost.StringTable.Get(93916)];
					}
					else
					{
						hashSource = ca.GetCurrentMachineKey();
					}
					string machineHash = NorvoBex.ComFunction.HashString(createTime + hashSource, System.Text.Encoding.UTF8, hashMode);
					// Uses the text WriteXMLNode returns for the machine-key node. The node hash
					// is taken over that text plus machineHash and written as an attribute of the
					// next node.
					string machineNodeHash = NorvoBex.ComFunction.HashString(fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(93916), hashSource, null, true) + machineHash, System.Text.Encoding.UTF8, hashMode);
					fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(93940), machineHash, new System.Collections.Generic.Dictionary<string, string>
					{
						{
							ResourceHost.StringTable.Get(2133482),
							machineNodeHash
						}
					}, false);
					fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(93972), verifyValue, null, false);
					hashSource = createTime + verifyValue;
					// The hash of creation time plus verify value ties the verify node to this
					// file's time.
					string verifyHash = NorvoBex.ComFunction.HashString(hashSource, System.Text.Encoding.UTF8, hashMode);
					fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(93990), verifyHash, null, false);
					NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(91372));
					// The summary holds three groups: key hashes, file hashes and logo hashes.
					// Inside a group entries are joined with FileSplit, and groups are split by a
					// string-table separator. Two sources give sk0 FS sk1 SEP f0 FS f1 SEP l0 FS
					// l1; a source without a logo contributes an empty entry.
					System.Text.StringBuilder summaryBuilder = new System.Text.StringBuilder();
					summaryBuilder.Append(outFile.orgs[0].SkHash);
					for (int n = 1; n < outFile.orgs.Count; n++)
					{
						summaryBuilder.Append(NorvoBex.ComFunction.FileSplit + outFile.orgs[n].SkHash);
					}
					summaryBuilder.Append(ResourceHost.StringTable.Get(94016) + outFile.orgs[0].OrgFileHash);
					for (int n = 1; n < outFile.orgs.Count; n++)
					{
						summaryBuilder.Append(NorvoBex.ComFunction.FileSplit + outFile.orgs[n].OrgFileHash);
					}
					summaryBuilder.Append(ResourceHost.StringTable.Get(94016) + outFile.orgs[0].LogoFileHash);
					for (int n = 1; n < outFile.orgs.Count; n++)
					{
						summaryBuilder.Append(NorvoBex.ComFunction.FileSplit + outFile.orgs[n].LogoFileHash);
					}
					fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(94026), summaryBuilder.ToString(), null, false);
					fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(94094), dataHash, null, false);
					fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(94108), keyStart, null, false);
					// The envelope text binds the data hash, signatures, bidder id and name, and
					// the certificate unit name.
					string envelopeText = string.Format(ResourceHost.StringTable.Get(2133492), new object[]
					{
						dataHash,
						outFile.TBFileDigitalSignal,
						bidderUnitId,
						bidderUnitName,
						certUnitName
					});
					string encryptedEnvelope = "";
					// The branch depends on the data algorithm, not the envelope algorithm. So SM4
					// data needs an envelope algorithm to have been given, or the exception is
					// reported as UnexpectedError.
					if (algorithm == NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm.SM4)
					{
						if (envelopeTransform == null)
						{
							throw new System.Exception(ResourceHost.StringTable.Get(2133564));
						}
						// The same encryptor is reused for every output file, so an SM4 encryptor
						// is reset before each envelope.
						if (envelopeTransform is Sm4Encryptor)
						{
							((Sm4Encryptor)envelopeTransform).Reset();
						}
						byte[] envelopeBytes = System.Text.Encoding.UTF8.GetBytes(envelopeText);
						encryptedEnvelope = System.Convert.ToBase64String(envelopeTransform.TransformFinalBlock(envelopeBytes, 0, envelopeBytes.Length));
					}
					else
					{
						// Without SM4, the CA encrypts the envelope text.
						encryptedEnvelope = ca.EncryptStr(ResourceHost.StringTable.Get(88850), envelopeText);
					}
					fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(94170), encryptedEnvelope, null, false);
					// With several output files the index is 1-based, e.g. the second of three is
					// "2"; a single file gets the string-table value also used as the default sign
					// mode.
					if (outFiles.Count > 1)
					{
						fileIndex = (i + 1).ToString();
					}
					else
					{
						fileIndex = ResourceHost.StringTable.Get(70514);
					}
					fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(94188), fileIndex, null, false);
					fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(94208), extValue, null, false);
					// The hash ties creation time, file index and extension value together.
					hashSource = createTime + fileIndex + extValue;
					string indexHash = NorvoBex.ComFunction.HashString(hashSource, System.Text.Encoding.UTF8, hashMode);
					fileHelper.WriteXMLNode(ResourceHost.StringTable.Get(94234), indexHash, null, false);
					// The file is completed and closed before verification, because DecryptFile
					// reads it back by path.
					fileHelper.WriteFileStr(ResourceHost.StringTable.Get(94268));
					outStream.Flush();
					outStream.Close();
					NorvoBex.ComFunction.ShowLog(ResourceHost.StringTable.Get(2133642));
					NorvoBex.CABase.UpdateProgressBar(string.Format(ResourceHost.StringTable.Get(2133688), new object[0]), 96m);
					string orgHashResult = "";
					string logoHashResult = "";
					// One output file holding several sources is checked source by source by
					// index. Otherwise only the first source is checked, with index -1.
					if (outFiles.Count == 1 && outFile.orgs.Count > 1)
					{
						for (int index = 0; index < outFile.orgs.Count; index++)
						{
							NorvoBex.ComFunction.ShowLog(string.Format(ResourceHost.StringTable.Get(2133734), index + 1));
							// Logo hashes are checked first, and only when toolsVersion has
							// reached the version set when a logo exists.
							if (toolsVersion >= new System.Version(ResourceHost.StringTable.Get(2131536)))
							{
								logoHashResult = ca.DecryptFile(outFile.OutFilePath, "", outFile.orgs[index].Sk, algorithm, index, outFile.orgs.Count, toolsVersion.ToString(2), NorvoBex.AlvorioCAType.EpCreateTBFileOrgFileType.LogoFile, 0L);
								if (!logoHashResult.Equals(outFile.orgs[index].LogoFileHash))
								{
									return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.VerifyFailed, string.Format(ResourceHost.StringTable.Get(2133772), logoHashResult, outFile.orgs[index].LogoFileHash, index + 1));
								}
								NorvoBex.ComFunction.ShowLog(string.Format(ResourceHost.StringTable.Get(2133850), logoHashResult, index + 1));
							}
							// Decrypting with the source's plain session key must yield the file
							// hash recorded while writing, or VerifyFailed is returned.
							orgHashResult = ca.DecryptFile(outFile.OutFilePath, "", outFile.orgs[index].Sk, algorithm, index, outFile.orgs.Count, toolsVersion.ToString(2), NorvoBex.AlvorioCAType.EpCreateTBFileOrgFileType.OrgFile, 0L);
							if (!orgHashResult.Equals(outFile.orgs[index].OrgFileHash))
							{
								return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.VerifyFailed, string.Format(ResourceHost.StringTable.Get(2133904), orgHashResult, outFile.orgs[index].OrgFileHash, index + 1));
							}
							NorvoBex.ComFunction.ShowLog(string.Format(ResourceHost.StringTable.Get(2133978), orgHashResult, index + 1));
						}
					}
					else
					{
						NorvoBex.ComFunction.ShowLog(string.Format(ResourceHost.StringTable.Get(2133734), outFile.Index));
						if (toolsVersion >= new System.Version(ResourceHost.StringTable.Get(2131536)))
						{
							logoHashResult = ca.DecryptFile(outFile.OutFilePath, "", outFile.orgs[0].Sk, algorithm, -1, outFile.orgs.Count, toolsVersion.ToString(2), NorvoBex.AlvorioCAType.EpCreateTBFileOrgFileType.LogoFile, 0L);
							if (!logoHashResult.Equals(outFile.orgs[0].LogoFileHash))
							{
								return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.VerifyFailed, string.Format(ResourceHost.StringTable.Get(2133772), logoHashResult, outFile.orgs[0].LogoFileHash, outFile.Index));
							}
							NorvoBex.ComFunction.ShowLog(string.Format(ResourceHost.StringTable.Get(2134028), logoHashResult, outFile.Index));
						}
						orgHashResult = ca.DecryptFile(outFile.OutFilePath, "", outFile.orgs[0].Sk, algorithm, -1, outFile.orgs.Count, toolsVersion.ToString(2), NorvoBex.AlvorioCAType.EpCreateTBFileOrgFileType.OrgFile, 0L);
						if (!orgHashResult.Equals(outFile.orgs[0].OrgFileHash))
						{
							return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.VerifyFailed, string.Format(ResourceHost.StringTable.Get(2133904), orgHashResult, outFile.orgs[0].OrgFileHash, outFile.Index));
						}
						NorvoBex.ComFunction.ShowLog(string.Format(ResourceHost.StringTable.Get(2133978), orgHashResult, outFile.Index));
					}
				}
				// Reached only after every output file is written and verified.
				NorvoBex.CABase.UpdateProgressBar(ResourceHost.StringTable.Get(2134078), 100m);
				return NorvoBex.TBFile.RtnMsg.Good;
			}
			catch (System.Exception ex)
			{
				// Reports the stack trace and message; the returned error carries only the
				// message.
				NorvoBex.ComFunction.ShowLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.Get(94826) + ex.StackTrace + ResourceHost.StringTable.Get(81380) + ex.Message);
				return NorvoBex.TBFile.RtnMsg.Error(ErrorCodes.UnexpectedError, ResourceHost.StringTable.Get(2134094) + ex.Message);
			}
			finally
			{
				// Closes whichever stream is still current; closing one already closed after a
				// completed file has no effect.
				if (outStream != null)
				{
					outStream.Close();
				}
			}
		}

		/// <summary>
		/// Returns 32 lowercase hex characters from 16 bytes of a cryptographic random generator,
		/// with a new generator for each call.
		/// </summary>
		private static string NewRandomHex()
		{
			byte[] buffer = new byte[16];
			using (System.Security.Cryptography.RNGCryptoServiceProvider random = new System.Security.Cryptography.RNGCryptoServiceProvider())
			{
				random.GetBytes(buffer);
			}
			// BitConverter gives dash-separated upper-case pairs. For example, bytes 0x0A and 0xFF
			// give "0A-FF", which becomes "0aff".
			return System.BitConverter.ToString(buffer).Replace("-", "").ToLowerInvariant();
		}
	}
}
