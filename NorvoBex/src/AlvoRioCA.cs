/*
 * Gives a static front end over many certificate-authority provider classes that all derive from
 * NorvoBex.CABase. A caller first picks a provider by number through CAInit(int), or by type name
 * through CAInit(string), and the chosen instance is kept in the shared static cABase. Most later
 * calls read through that one instance, from certificate queries and signing to building and
 * decrypting TB files, so CAInit must run first. A later CAInit or EpDataVerify(int, ...) replaces
 * the provider for every caller at once. GetCAInstance maps numbers to classes with a switch, and
 * uses reflection for numbers the switch does not list. Host-detail, seal, hashing and
 * EpCreate*File methods skip cABase and go to NorvoBex.ComFunction or to a new
 * App.ScriptBase2.CertificateAuthorityClient6.
 */
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Static members carry the provider state. The instance members are only the ext-info dictionary
/// and its setter and getter.
/// </summary>
public class AlvoRioCA
{
	/// <summary>
	/// Provider that every forwarding method calls into. It is null until CAInit or
	/// EpDataVerify(int, ...) assigns it. Because it is static, a later assignment replaces it for
	/// all callers in the process.
	/// </summary>
	public static NorvoBex.CABase cABase;

	/// <summary>
	/// Type number from the last CAInit(int) call, set to -1 by the static constructor. EpCertInit
	/// reads it to short-circuit type 0, and CheckKey reads it to let through only type 133.
	/// CAInit(string) and EpDataVerify(int, ...) do not update it.
	/// </summary>
	private static int currentCaType;

	/// <summary>
	/// Number that GetCAInstance(int, Dictionary) builds when the EPBS flag is true. The static
	/// constructor sets it to 999, a case in the switch. It is public and writable, so any caller
	/// can send that path to another number.
	/// </summary>
	public static int CATYPE_URLPROTOCOL;

	/// <summary>
	/// Dictionary reference stored by setExtInfo and returned by getExtInfo, one per instance.
	/// </summary>
	private Dictionary<string, string> extInfoKey;

	/// <summary>
	/// Selects and initialises the shared provider for a type number, and returns the provider's
	/// own status code. Type 0 is the exception: it gets the stub instance from GetCAInstance but
	/// returns 1 at once without calling that instance's CAInit.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int CAInit(int CAType)
	{
		// Recorded before the instance is built, so currentCaType already holds this number even
		// if construction throws.
		currentCaType = CAType;
		// Replaces any earlier provider. For numbers the switch maps to null, and for unknown
		// numbers the reflection lookup cannot name, cABase becomes null.
		cABase = GetCAInstance(CAType);
		// Later EpCertInit calls also return 1 for type 0 without touching the provider, because
		// they test currentCaType too.
		if (CAType == 0)
		{
			return 1;
		}
		// The provider gets the same number it was chosen by. A class mapped from several numbers,
		// such as 15 and 25, therefore receives which one was used.
		return cABase.CAInit(CAType);
	}

	/// <summary>
	/// Initialises a provider named by a type name that Type.GetType can resolve, instead of a
	/// number. With throwOnError true, an unresolvable name raises an exception. The as-cast yields
	/// null when the type does not derive from CABase. The provider's CAInit receives -1, and
	/// currentCaType keeps its earlier value.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int CAInit(string ImpName)
	{
		// Activator.CreateInstance needs a public parameterless constructor on the named type. The
		// new instance replaces cABase before its CAInit runs.
		cABase = Activator.CreateInstance(Type.GetType(ImpName, true)) as NorvoBex.CABase;
		return cABase.CAInit(-1);
	}

	/// <summary>
	/// Maps a CA type number to a new CABase instance. It neither stores the result in cABase nor
	/// calls the instance's CAInit; CAInit(int) and the two-argument overload do that. Several
	/// numbers share one class. A few numbers pick between two classes depending on whether
	/// System.Web.HttpContext.Current is set. Numbers not listed go through the reflection lookup
	/// in the default branch.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static NorvoBex.CABase GetCAInstance(int CAType)
	{
		// Stays null unless a case or the reflection path assigns it.
		NorvoBex.CABase instance = null;
		switch (CAType)
		{
			// These numbers, including -1 (the initial value of currentCaType), give null outright
			// rather than falling into the reflection lookup of the default branch.
			case -1:
			case 283:
			case 294:
			case 295:
			case 303:
			case 307:
			case 309:
			case 315:
			case 316:
			case 327:
			case 328:
				instance = null;
				break;
			// Type 0 is the stub that CAInit(int) and EpCertInit answer with 1 without asking the
			// instance.
			case 0:
				instance = new CertDeviceStubs.StubCertDevice();
				break;
			case 1:
				instance = new NorvoBex.LNCA.LNCAImp();
				break;
			case 2:
				instance = new NorvoBex.CFCA.CFCAImp();
				break;
			case 3:
				instance = new NorvoBex.JSCA.JSCAImp();
				break;
			case 4:
				instance = new NorvoBex.GDCA.GDCAImp();
				break;
			case 5:
				instance = new CertSigning3.ComCertSigner();
				break;
			case 6:
				instance = new CaCertificateProvider.CertificateComProvider();
				break;
			case 7:
				instance = new NorvoBex.GXCA.GXCAImp();
				break;
			case 8:
				instance = new NorvoBex.HNCA.HNCAImp();
				break;
			case 9:
				instance = new CertAuthBridge.CertAuthProvider();
				break;
			case 10:
				instance = new CaCertificates5.CaCertificateProvider3();
				break;
			case 11:
				instance = new CertificateAuthorityPlugin.JitCertificateAuthority();
				break;
			case 12:
				instance = new NorvoBex.JXCA.JXCAImp();
				break;
			case 13:
				instance = new NorvoBex.SNCA.SNCAImp();
				break;
			case 14:
				instance = new NorvoBex.BRAVOLIX.BRAVOLIXImp();
				break;
			// Labels listed together share one class: 15 and 25 build the same implementation, as
			// do 17 and 24, 27 and 28, and 51 and 52.
			case 15:
			case 25:
				instance = new NorvoBex.TALBEZA.TALBEZAImp();
				break;
			case 17:
			case 24:
				instance = new NorvoBex.BJCA.BJCAImp();
				break;
			case 18:
				instance = new NorvoBex.CEGN_OCA.CEGN_OCAImp();
				break;
			case 19:
				instance = new NorvoBex.ZJCA.ZJCAImp();
				break;
			case 20:
				instance = new NorvoBex.ZYCA.ZYCAImp();
				break;
			case 22:
				instance = new NorvoBex.AHCA.AHCAImp();
				break;
			case 23:
				instance = new NorvoBex.HNXACA.HNXACAImp();
				break;
			case 26:
				instance = new NorvoBex.HEBCA.HEBCAImp();
				break;
			case 27:
			case 28:
				instance = new NorvoBex.GALNEVO.GALNEVOImp();
				break;
			case 29:
				instance = new NorvoBex.TELSADEX.TELSADEXImp();
				break;
			case 30:
				instance = new NorvoBex.CQYBCA.CQYBCAImp();
				break;
			case 32:
				instance = new CaProviders2.LegacyCaProvider();
				break;
			case 33:
				instance = new NorvoBex.HBESCA.HBESCAImp();
				break;
			case 35:
				instance = new CertificateAgent5.ComCertificateClient();
				break;
			case 36:
				instance = new NorvoBex.LANLEDOR.LANLEDORImp();
				break;
			case 37:
				instance = new CaProvider.DeviceCertProvider();
				break;
			case 38:
				instance = new NorvoBex.DORSARIO.DORSARIOImp();
				break;
			case 39:
				instance = new CaProviderBridge.LegacyCaProvider();
				break;
			case 40:
				instance = new NorvoBex.DORVOVO.DORVOVOImp();
				break;
			case 41:
				instance = new NorvoBex.WELRIRA.WELRIRAImp();
				break;
			case 42:
				instance = new NorvoBex.HNYZCA.HNYZCAImp();
				break;
			case 43:
				instance = new BrowserPlugin.Client.LegacySignerPlugin();
				break;
			case 44:
				instance = new CertificateComBridge.CertificateComProvider();
				break;
			case 45:
				instance = new CertificateAccess2.CaCertificateProvider3();
				break;
			case 46:
				instance = new NorvoBex.SDDZCA.SDDZCAImp();
				break;
			case 47:
				instance = new CertificateAgent.CertificateAgentPlugin();
				break;
			case 48:
				instance = new CertificateBridge46.NetcaCertificateProvider();
				break;
			case 49:
				instance = new NorvoBex.QHCA.QHCAImp();
				break;
			case 50:
				instance = new CertificateBridge3.CertificateProvider3();
				break;
			case 51:
			case 52:
				instance = new WhiteboardCert.WhiteboardCertClient();
				break;
			case 53:
				instance = new NorvoBex.PELBEFEN.PELBEFENImp();
				break;
			case 54:
				// Inside an ASP.NET request, where HttpContext.Current is non-null, one class is
				// built, and otherwise the other. Types 104, 138, 233, 264, 276 and 293 follow the
				// same split, so one number can yield different providers in a web process and a
				// desktop process.
				if (System.Web.HttpContext.Current != null)
				{
					instance = new NorvoBex.FJNCA.JS_FJNCAImp();
				}
				else
				{
					instance = new App.CertSafe.CertSafeProvider();
				}
				break;
			case 55:
				instance = new NorvoBex.ZALVARIO.ZALVARIOImp();
				break;
			case 56:
				instance = new CertificateBridge12.CertificateProvider13();
				break;
			case 57:
				instance = new NorvoBex.SZCA.SZCAImp();
				break;
			case 58:
				instance = new NorvoBex.GFACA.GFACAImp();
				break;
			case 59:
				instance = new NorvoBex.JALVONEX.JALVONEXImp();
				break;
			case 60:
				instance = new CaCertificateProviders.SoftwareCertificateProvider();
				break;
			case 61:
				instance = new CertAdapter2.CertificateAdapter8();
				break;
			case 62:
				instance = new NorvoBex.YNCA.YNCAImp();
				break;
			case 63:
				instance = new CaClientAdapter.UsbKeyCertificateProvider();
				break;
			case 64:
				instance = new NorvoBex.HBCA.HBCAImp();
				break;
			case 65:
				instance = new NorvoBex.SDZZCA.SDZZCAImp();
				break;
			case 66:
				instance = new NorvoBex.TELROVIK.TELROVIKImp();
				break;
			case 67:
				instance = new NorvoBex.BRAREREN.BRARERENImp();
				break;
			case 68:
				instance = new NorvoBex.PELNELIN.PELNELINImp();
				break;
			case 69:
				instance = new NorvoBex.BRIREREN.BRIRERENImp();
				break;
			case 70:
				instance = new CaClient.Adapters.LegacyCaAdapter();
				break;
			case 71:
				instance = new CertificateBridge9.LegacyCaProvider();
				break;
			case 72:
				instance = new CaVerify.LegacyVerifyClient();
				break;
			case 73:
				instance = new NorvoBex.JSCQCA.JSCQCAImp();
				break;
			case 74:
				instance = new NorvoBex.GZNCA.GZNCAImp();
				break;
			case 75:
				instance = new NorvoBex.SELBEVEX.SELBEVEXImp();
				break;
			case 76:
				instance = new NorvoBex.BJNCA.BJNCAImp();
				break;
			case 77:
				instance = new NorvoBex.WNCA.WNCAImp();
				break;
			case 78:
				instance = new NorvoBex.SYROLIA.SYROLIAImp();
				break;
			case 79:
				instance = new NorvoBex.LSCA.LSCAImp();
				break;
			case 80:
				instance = new NorvoBex.FSCA.FSCAImp();
				break;
			case 81:
				instance = new NorvoBex.DALTANO.DALTANOImp();
				break;
			case 82:
				instance = new CertificateBridge37.ComCertificateProvider();
				break;
			case 83:
				instance = new NorvoBex.SCDZCA.SCDZCAImp();
				break;
			case 84:
				instance = new CertificateSigning5.CertificateSigner();
				break;
			case 85:
				instance = new NorvoBex.MIRIDEX.MIRIDEXImp();
				break;
			case 86:
				instance = new CertificateBridge34.CaCertificateAdapter2();
				break;
			case 87:
				instance = new NorvoBex.TORBENOR.TORBENORImp();
				break;
			case 88:
				instance = new App.CertificateProvider.ComCertificateProvider();
				break;
			case 89:
				instance = new NorvoBex.GDZQCA.GDZQCAImp();
				break;
			case 90:
				instance = new NorvoBex.GGFWCA.GGFWCAImp();
				break;
			case 91:
				instance = new NorvoBex.JLYCCA.JLYCCAImp();
				break;
			case 92:
				instance = new ReceiptTemplates.ReceiptLayoutTemplate();
				break;
			case 93:
				instance = new NorvoBex.XJBTCA.XJBTCAImp();
				break;
			case 94:
				instance = new NorvoBex.NORTEDOR.NORTEDORImp();
				break;
			case 95:
				instance = new NorvoBex.ZTJCA.ZTJCAImp();
				break;
			case 96:
				instance = new NorvoBex.ZZCA.ZZCAImp();
				break;
			case 97:
				instance = new NorvoBex.ELSATOR.ELSATORImp();
				break;
			case 98:
				instance = new NorvoBex.SELDAVIO.SELDAVIOImp();
				break;
			case 99:
				instance = new NorvoBex.QUAVILIN.QUAVILINImp();
				break;
			case 100:
				instance = new NorvoBex.MNCA.MNCAImp();
				break;
			case 101:
				instance = new NorvoBex.SCGACA.SCGACAImp();
				break;
			case 102:
				instance = new NorvoBex.FENVEMEX.FENVEMEXImp();
				break;
			case 103:
				instance = new NorvoBex.YCCA.YCCAImp();
				break;
			case 104:
				if (System.Web.HttpContext.Current != null)
				{
					instance = new NorvoBex.MELRITEC.MELRITECImp();
				}
				else
				{
					instance = new CertificateBridge23.CaCertificateAdapter2();
				}
				break;
			case 105:
				instance = new NorvoBex.NXXBCA.NXXBCAImp();
				break;
			case 106:
				instance = new NorvoBex.SYRATRA.SYRATRAImp();
				break;
			case 107:
				instance = new NorvoBex.TELVALIO.JS_TELVALIOImp();
				break;
			case 108:
				instance = new NorvoBex.CYRATOR.CYRATORImp();
				break;
			case 109:
				instance = new NorvoBex.YCNCA.YCNCAImp();
				break;
			case 111:
				instance = new App.LegacyClientScripts2.LegacyClientScriptLayout();
				break;
			case 112:
				instance = new CertificateSigning2.CertificateSignProvider();
				break;
			case 113:
				instance = new NorvoBex.DORTENIA.DORTENIAImp();
				break;
			case 114:
				instance = new NorvoBex.CQGGFWCA.CQGGFWCAImp();
				break;
			case 116:
				instance = new App.ClientScripts3.ClientScriptLayout();
				break;
			case 117:
				instance = new NorvoBex.HBHRCA.HBHRCAImp();
				break;
			case 118:
				instance = new NorvoBex.DRATADEX.DRATADEXImp();
				break;
			case 120:
				instance = new NorvoBex.JSSQCA.JSSQCAImp();
				break;
			case 121:
				instance = new NorvoBex.PRIDATRO.PRIDATROImp();
				break;
			case 122:
				instance = new NorvoBex.JXNCA.JXNCAImp();
				break;
			case 124:
				instance = new NorvoBex.DRALEREL.DRALERELImp();
				break;
			case 125:
				instance = new CertificateBridge42.CertificateAuthorityClient6();
				break;
			case 126:
				instance = new NorvoBex.SDZBCA.SDZBCAImp();
				break;
			case 127:
				instance = new NorvoBex.TELTAVO.TELTAVOImp();
				break;
			case 128:
				instance = new NorvoBex.HYCA.HYCAImp();
				break;
			case 129:
				instance = new CaClient.ComCaClient();
				break;
			case 132:
				instance = new NorvoBex.HNNCA.HNNCAImp();
				break;
			case 133:
				instance = new NorvoBex.DZYYCA.DZYYCAImp();
				break;
			case 134:
				instance = new NorvoBex.DRAMEVEX.DRAMEVEXImp();
				break;
			case 135:
				instance = new NorvoBex.HLBECA.HLBECAImp();
				break;
			case 136:
				instance = new NorvoBex.TELRENIA.TELRENIAImp();
				break;
			case 137:
				instance = new NorvoBex.JLCCCA.JLCCCAImp();
				break;
			case 138:
				if (System.Web.HttpContext.Current != null)
				{
					instance = new CertificateSigning.Fallback.FallbackCertificateProvider();
				}
				else
				{
					instance = new App.CertificateBridge.UsbKeyCertProvider();
				}
				break;
			case 139:
				instance = new NorvoBex.SNNCA.SNNCAImp();
				break;
			case 140:
				instance = new NorvoBex.SCLSCA.SCLSCAImp();
				break;
			case 141:
				instance = new NorvoBex.JLAXCA.JLAXCAImp();
				break;
			case 142:
				instance = new NorvoBex.ZGDJCA.ZGDJCAImp();
				break;
			case 143:
				instance = new CertAuthorityPlugin.CaCertificateProvider3();
				break;
			case 144:
				instance = new NorvoBex.TALDARO.TALDAROImp();
				break;
			case 145:
				instance = new NorvoBex.Entity.CA_JT.AlvorioCAClient();
				break;
			case 146:
				instance = new NorvoBex.HNXYCA.HNXYCAImp();
				break;
			case 147:
				instance = new NorvoBex.SCLISCA.SCLISCAImp();
				break;
			case 149:
				instance = new NorvoBex.TALVIREX.TALVIREXImp();
				break;
			case 150:
				instance = new CertificateAuthorityBridge4.PtaCaProvider();
				break;
			case 151:
				instance = new NorvoBex.ZALLERIO.ZALLERIOImp();
				break;
			case 152:
				instance = new CertificateAuthorityBridge2.CaCertificateClient();
				break;
			case 153:
				instance = new NorvoBex.GDTYCA.GDTYCAImp();
				break;
			case 154:
				instance = new NorvoBex.ELSANEX.ELSANEXImp();
				break;
			case 155:
				instance = new NorvoBex.WELRIRIA.WELRIRIAImp();
				break;
			case 156:
				instance = new CertDeviceClient.CertDeviceProvider();
				break;
			case 157:
				instance = new CaClientProviders.DefaultCaProvider();
				break;
			case 158:
				instance = new NorvoBex.ZALLENEX.ZALLENEXImp();
				break;
			case 159:
				instance = new NorvoBex.ZJSXCA.ZJSXCAImp();
				break;
			case 160:
				instance = new NorvoBex.NMDCA.NMDCAImp();
				break;
			case 161:
				instance = new CaSignatures.CaSignatureProvider();
				break;
			case 162:
				instance = new NorvoBex.SOLSANIA.SOLSANIAImp();
				break;
			case 163:
				instance = new NorvoBex.GZLCA.GZLCAImp();
				break;
			case 165:
				instance = new NorvoBex.HNYXCA.HNYXCAImp();
				break;
			case 166:
				instance = new NorvoBex.JLSPCFCA.JLSPCFCAImp();
				break;
			case 167:
				instance = new NorvoBex.SCGANCA.SCGANCAImp();
				break;
			case 168:
				instance = new NorvoBex.ALMEVIK.ALMEVIKImp();
				break;
			case 169:
				instance = new CertificateAgent2.ComCertificateProvider();
				break;
			case 170:
				instance = new CertificateClient14.CaCertificateProvider3();
				break;
			case 171:
				instance = new NorvoBex.TELMEZO.TELMEZOImp();
				break;
			case 172:
				instance = new NorvoBex.GDNCA.GDNCAImp();
				break;
			case 173:
				instance = new KeyAuthProvider.CaKeyProvider();
				break;
			case 174:
				instance = new CertificateBridge7.CertificateProvider13();
				break;
			case 175:
				instance = new NorvoBex.ZALDANIA.ZALDANIAImp();
				break;
			case 176:
				instance = new NorvoBex.JLBCCA.JLBCCAImp();
				break;
			case 177:
				instance = new NorvoBex.IXLETEC.IXLETECImp();
				break;
			case 178:
				instance = new CertificateProviders2.CertificateCaProvider();
				break;
			case 179:
				instance = new NorvoBex.HNHCCA.HNHCCAImp();
				break;
			case 180:
				instance = new NorvoBex.DRARODOR.DRARODORImp();
				break;
			case 181:
				instance = new Certificates.CertificateAgent5();
				break;
			case 182:
				instance = new CaCertificates6.CertificateProvider13();
				break;
			case 183:
				instance = new NorvoBex.SYDEVEL.SYDEVELImp();
				break;
			case 184:
				instance = new NorvoBex.TELVERIA.TELVERIAImp();
				break;
			case 185:
				instance = new CertificateClient13.CertificateAgent5();
				break;
			case 186:
				instance = new NorvoBex.SDTACA.SDTACAImp();
				break;
			case 187:
				instance = new NorvoBex.NJSLCA.NJSLCAImp();
				break;
			case 188:
				instance = new NorvoBex.XSCA.XSCAImp();
				break;
			case 189:
				instance = new NorvoBex.FJTYCA.FJTYCAImp();
				break;
			case 190:
				instance = new CertDevice2.CertDeviceAdapter2();
				break;
			case 191:
				instance = new SignatureProvider.CertificateProvider13();
				break;
			case 192:
				instance = new NorvoBex.BRIVETRA.BRIVETRAImp();
				break;
			case 193:
				instance = new NorvoBex.ALTCA.ALTCAImp();
				break;
			case 194:
				instance = new NorvoBex.SDDYCA.SDDYCAImp();
				break;
			case 195:
				instance = new CertificateAdapter2.CaCertificateProvider3();
				break;
			case 196:
				instance = new ClientSigning.Bridge.SignatureClientProvider();
				break;
			case 197:
				instance = new NorvoBex.WHCFCA.WHCFCAImp();
				break;
			case 198:
				instance = new NorvoBex.HNSSCA.HNSSCAImp();
				break;
			case 199:
				instance = new NorvoBex.HZCFCA.HZCFCAImp();
				break;
			case 200:
				instance = new NorvoBex.MSRSCA.MSRSCAImp();
				break;
			case 201:
				instance = new NorvoBex.SCZWYCA.SCZWYCAImp();
				break;
			case 202:
				instance = new CertificateBridge.CertDeviceAdapter2();
				break;
			case 203:
				instance = new ClientVerification.ServerCertVerifier();
				break;
			case 204:
				instance = new NorvoBex.HNXAYQCA.HNXAYQCAImp();
				break;
			case 205:
				instance = new NorvoBex.FJNDNCA.FJNDNCAImp();
				break;
			case 206:
				instance = new NorvoBex.TORBEVEL.TORBEVELImp();
				break;
			case 207:
				instance = new NorvoBex.HebeiCA.jnHebeiCA();
				break;
			case 208:
				instance = new NorvoBex.ZGJNCA.ZGJNCAImp();
				break;
			case 209:
				instance = new NorvoBex.PELVARIA.PELVARIAImp();
				break;
			case 210:
				instance = new NorvoBex.BDHCA.BDHCAImp();
				break;
			case 211:
				instance = new NorvoBex.ZTCA.ZTCAImp();
				break;
			case 212:
				instance = new NorvoBex.WELNONEX.WELNONEXImp();
				break;
			case 213:
				instance = new NorvoBex.PELVOVEX.PELVOVEXImp();
				break;
			case 214:
				instance = new NorvoBex.TXCA.TXCAImp();
				break;
			case 215:
				instance = new NorvoBex.XJJYCA.XJJYCAImp();
				break;
			case 216:
				instance = new SignatureVerification2.CaVerificationHandler();
				break;
			case 217:
				instance = new NorvoBex.XYZCCA.XYZCCAImp();
				break;
			case 218:
				instance = new NorvoBex.SXNCA.SXNCAImp();
				break;
			case 219:
				instance = new App.Signing.SignatureCertProvider();
				break;
			case 221:
				instance = new NorvoBex.JSGXCA.JSGXCAImp();
				break;
			case 222:
				instance = new NorvoBex.SELVINIA.SELVINIAImp();
				break;
			case 223:
				instance = new NorvoBex.GSNHTCA.GSNHTCAImp();
				break;
			case 224:
				instance = new CaProviderPlugin.CaProvider3();
				break;
			case 225:
				instance = new CaCertificates2.CertificateProvider13();
				break;
			case 226:
				instance = new NorvoBex.SDJNCA.SDJNCAImp();
				break;
			case 227:
				instance = new NorvoBex.GDMZNCA.GDMZNCAImp();
				break;
			case 228:
				instance = new UsbKeyCa.KeyCertificateProvider();
				break;
			case 229:
				instance = new NorvoBex.SCESACA.SCESACAImp();
				break;
			case 230:
				instance = new NorvoBex.BRAVOTIA.BRAVOTIAImp();
				break;
			case 231:
				instance = new NorvoBex.HNZMXACA.HNZMXACAImp();
				break;
			case 232:
				instance = new NorvoBex.HLJHRBCA.HLJHRBCAImp();
				break;
			case 233:
				if (System.Web.HttpContext.Current != null)
				{
					instance = new CaProviders4.CaClientProvider();
				}
				else
				{
					instance = new CertSafeAdapter.CertSafeProvider();
				}
				break;
			case 234:
				instance = new CaProvider2.CertificateProvider13();
				break;
			case 235:
				instance = new NorvoBex.HLJSCA.HLJSCAImp();
				break;
			case 236:
				instance = new NorvoBex.CYSANO.CYSANOImp();
				break;
			case 237:
				instance = new CertificateBridge10.CaProvider3();
				break;
			case 238:
				instance = new NorvoBex.ZMKGCA.ZMKGCAImp();
				break;
			case 239:
				instance = new NorvoBex.FENMETRO.FENMETROImp();
				break;
			case 240:
				instance = new NorvoBex.XSBZBDCA.XSBZBDCAImp();
				break;
			case 241:
				instance = new NorvoBex.CFCAEXCA.CFCAEXCAImp();
				break;
			case 242:
				instance = new NorvoBex.CYTEVEX.CYTEVEXImp();
				break;
			case 243:
				instance = new NorvoBex.HCDLCA.HCDLCAImp();
				break;
			case 245:
				instance = new NorvoBex.NewNETCA.NewNETCAImp();
				break;
			case 246:
				instance = new CertificateBridge28.AxCertificateProvider();
				break;
			case 247:
				instance = new NorvoBex.SZZCCA.SZZCCAImp();
				break;
			case 248:
				instance = new NorvoBex.ALSANEX.ALSANEXImp();
				break;
			case 249:
				instance = new CertificateVerification.Providers.CaSignClient();
				break;
			case 250:
				instance = new NorvoBex.WACA.WACAImp();
				break;
			case 251:
				instance = new NorvoBex.StandardCa.StandardCaProvider();
				break;
			case 252:
				instance = new NorvoBex.UKey.ZGHYCAImp();
				break;
			case 253:
				instance = new NorvoBex.NORRODOR.NORRODORImp();
				break;
			case 254:
				instance = new NorvoBex.HNHTCA.HNHTCAImp();
				break;
			case 255:
				instance = new NorvoBex.GDHYNCA.GDHYNCAImp();
				break;
			case 256:
				instance = new NorvoBex.EPHTCA.EPHTCAImp();
				break;
			case 257:
				instance = new AlvorioCaCertProvider.CaCertificateProvider3();
				break;
			case 258:
				instance = new CertificateBridge8.CertificateProvider13();
				break;
			case 259:
				instance = new NorvoBex.CYNOLIX.CYNOLIXImp();
				break;
			case 260:
				instance = new NorvoBex.CALRALIA.CALRALIAImp();
				break;
			case 261:
				instance = new NorvoBex.LORVEBEX.LORVEBEXImp();
				break;
			case 262:
				instance = new CertificateAuthorityPlugin2.CertificateProvider13();
				break;
			case 263:
				instance = new NorvoBex.HLJSHTCA.HLJSHTCAImp();
				break;
			case 264:
				if (System.Web.HttpContext.Current != null)
				{
					instance = new DeviceCertificates.CertDeviceProvider();
				}
				else
				{
					instance = new CryptoAgentAdapter.CryptoAgentCertProvider();
				}
				break;
			case 265:
				instance = new NorvoBex.HNHCNCA.HNHCNCAImp();
				break;
			case 266:
				instance = new NorvoBex.EVRENOR.EVRENORImp();
				break;
			case 267:
				instance = new NorvoBex.QUAREREXCA.QUAREREXCAImp();
				break;
			case 268:
				instance = new NorvoBex.SYLERO.SYLEROImp();
				break;
			case 269:
				instance = new AlvorioCertificates.CertificateProvider13();
				break;
			case 270:
				instance = new NorvoBex.QUANORA.QUANORAImp();
				break;
			case 271:
				instance = new CaScriptProviders.ScriptClientProvider();
				break;
			case 272:
				instance = new CertificateLibCa.CertificateLibCaProvider();
				break;
			case 273:
				instance = new NorvoBex.VALRONO.VALRONOImp();
				break;
			case 274:
				instance = new CertificateCaNamespace.CertificateCaProvider();
				break;
			case 275:
				instance = new CertPlugin2.CertAuthorityProvider();
				break;
			case 276:
				if (System.Web.HttpContext.Current != null)
				{
					instance = new NorvoBex.GZTYCA.GZTYCAImp();
				}
				else
				{
					instance = new CertificateBridge29.CertificateProvider13();
				}
				break;
			case 277:
				instance = new NorvoBex.XJHMCA.XJHMCAImp();
				break;
			case 278:
				instance = new DataVerification.ComDataVerifier();
				break;
			case 279:
				instance = new CertificateAccess.CertificateProvider13();
				break;
			case 280:
				instance = new NorvoBex.SDYJCA.SDYJCAImp();
				break;
			case 281:
				instance = new CertificateBridge14.CertificateProvider13();
				break;
			case 282:
				instance = new SignatureClient.CaCertificateProvider3();
				break;
			case 284:
				instance = new NorvoBex.ALNEDOR.ALNEDORImp();
				break;
			case 285:
				instance = new Certificates.Encryption.CertificateEncryptHandler();
				break;
			case 286:
				instance = new NorvoBex.CCYQCA.CCYQCAImp();
				break;
			case 287:
				instance = new NorvoBex.HNHTGCHCA.HNHTGCHCAImp();
				break;
			case 288:
				instance = new CaClientBridge2.CaClientProvider();
				break;
			case 289:
				instance = new NorvoBex.PELTAVIA.YZTCAImp();
				break;
			case 290:
				instance = new NorvoBex.VALMENEX.VALMENEXImp();
				break;
			case 291:
				instance = new Certificates.ClientScripts.ClientScriptHandler();
				break;
			case 292:
				instance = new CertDevice.CertificateProvider13();
				break;
			case 293:
				if (System.Web.HttpContext.Current != null)
				{
					instance = new NorvoBex.JSGXNCA.JSGXNCAImp();
				}
				else
				{
					instance = new CertificateBridge33.CertificateProvider13();
				}
				break;
			case 296:
				instance = new NorvoBex.BRATAVIK.BRATAVIKImp();
				break;
			case 297:
				instance = new NorvoBex.FSNCA.FSNCAImp();
				break;
			case 298:
				instance = new NorvoBex.TALVIRO.TALVIROImp();
				break;
			case 299:
				instance = new NorvoBex.QHEPHTCA.QHEPHTCAImp();
				break;
			case 300:
				instance = new NorvoBex.SXHTCA.SXHTCAImp();
				break;
			case 301:
				instance = new NorvoBex.NETNGDCA.NETNGDCAImp();
				break;
			case 302:
				instance = new AlternateProviders.AlternateCaProvider();
				break;
			case 304:
				instance = new CaAdapter.CertificateProvider13();
				break;
			case 305:
				instance = new NorvoBex.XJYGCGCA.XJYGCGCAImp();
				break;
			case 306:
				instance = new CertificateClient11.SignatureCertificateProvider();
				break;
			case 308:
				instance = new NorvoBex.TXDLLQCA.TXDLLQCAImp();
				break;
			case 310:
				instance = new CaClientBridge3.CaCertificateProvider3();
				break;
			case 311:
				instance = new CertificateClient.CertificateAuthorityClient6();
				break;
			case 312:
				instance = new Alvorio.CaProvider.CaCertProvider();
				break;
			case 313:
				instance = new CertificateProvider12.CaCertificateProvider3();
				break;
			case 314:
				instance = new CertificateAuthorityClient.CertificateDevice();
				break;
			case 317:
				instance = new CertAdapter.ComCertProvider();
				break;
			case 318:
				instance = new CertSigning.CertProvider3();
				break;
			case 319:
				instance = new NorvoBex.FJKTGGCA.FJKTGGCAImp();
				break;
			case 320:
				instance = new CertificateGateway.CaCertificateProvider3();
				break;
			case 321:
				instance = new App.CertSigning.CertSigningProvider();
				break;
			case 322:
				instance = new NorvoBex.JLAXNCA.JLAXNCAImp();
				break;
			case 323:
				instance = new NorvoBex.MTJTCA.MTJTCAImp();
				break;
			case 324:
				instance = new NorvoBex.TELRALIO.TELRALIOImp();
				break;
			case 325:
				instance = new NorvoBex.LNGGZYCA.LNGGZYCAImp();
				break;
			case 326:
				instance = new NorvoBex.SCSDCA.SCSDCAImp();
				break;
			case 329:
				instance = new NorvoBex.YWZCA.YWZCAImp();
				break;
			// 999 is the value the static constructor gives CATYPE_URLPROTOCOL, so this is the
			// class the EPBS path of GetCAInstance(int, Dictionary) builds.
			case 999:
				instance = new CertificateProvider8.CaCertificateProvider3();
				break;
			case 1000:
				instance = new NorvoBex.CATest0.CATest0Imp();
				break;
			case 1001:
				instance = new NorvoBex.CATest1.CATest1Imp();
				break;
			case 1002:
				instance = new CaCertificateProviders2.CertificateCaProvider();
				break;
			default:
				{
					// The number is looked up by name in an enum type obtained from a runtime type
					// handle. Enum.GetName returns null when that enum has no member with this
					// value, and the result then stays null.
					string typeName = Enum.GetName(Type.GetTypeFromHandle(MetadataResolution.MetadataHandleResolver.GetTypeHandle(33554828)), CAType);
					if (typeName != null)
					{
						// Only types in the executing assembly are searched. Assembly.GetType
						// returns null rather than throwing when a name is absent.
						System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
						Type type = null;
						// The first string-table pattern is tried only in a web request. Both
						// patterns receive the enum name as both format arguments.
						if (System.Web.HttpContext.Current != null)
						{
							type = assembly.GetType(string.Format(StringTable.StringTable.GetString2(0), typeName, typeName));
						}
						// The second pattern is the only one tried outside a web request. Inside
						// one, it is the fallback when the first names no type.
						if (type == null)
						{
							type = assembly.GetType(string.Format(StringTable.StringTable.GetString2(60), typeName, typeName));
						}
						if (type != null)
						{
							// This direct cast throws InvalidCastException if the found type does
							// not derive from CABase. CAInit(string) uses as instead and gets null
							// in that case.
							instance = (NorvoBex.CABase)Activator.CreateInstance(type);
						}
					}
				}
				break;
		}
		// Null when neither a case nor the reflection lookup produced a provider.
		return instance;
	}

	/// <summary>
	/// Stores the caller's dictionary reference on this instance. No copy is made, so later edits
	/// by the caller show through getExtInfo.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void setExtInfo(Dictionary<string, string> extInfo)
	{
		extInfoKey = extInfo;
	}

	/// <summary>
	/// Returns the stored reference, which is null until setExtInfo has been called on this
	/// instance.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public Dictionary<string, string> getExtInfo()
	{
		return extInfoKey;
	}

	/// <summary>
	/// Builds a provider, possibly redirected by extInfo, and returns it. As with the one-argument
	/// overload, the result is not stored in cABase and its CAInit is not called, so the caller
	/// must do both.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static NorvoBex.CABase GetCAInstance(int CAType, Dictionary<string, string> extInfo)
	{
		NorvoBex.CABase base2 = null;
		// A null dictionary, or one without the EPBS key, skips the redirect and behaves exactly
		// like GetCAInstance(CAType).
		if (extInfo != null && extInfo.ContainsKey("EPBS"))
		{
			// The comparison is case-insensitive through ToLower: "True" and "TRUE" redirect,
			// while "1", "yes" or " true" with a leading space fall to the else branch.
			if (extInfo["EPBS"].ToString().ToLower() == "true")
			{
				// Builds the CATYPE_URLPROTOCOL provider, 999 by default, instead of the requested
				// number.
				base2 = GetCAInstance(CATYPE_URLPROTOCOL);
				// The redirect provider learns the originally requested type through IWebCA, since
				// it was built from a different number.
				base2.IWebCA = CAType;
			}
			else
			{
				base2 = GetCAInstance(CAType);
			}
		}
		else
		{
			base2 = GetCAInstance(CAType);
		}
		return base2;
	}

	/// <summary>
	/// Closes the current provider. cABase stays assigned, so later calls still reach the closed
	/// instance until CAInit replaces it.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static void EpCAClose()
	{
		cABase.CAClose();
	}

	/// <summary>
	/// Loads the sign and encryption certificates into the current provider and returns its status
	/// code.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int EpCertInit(int CertType, string szSignCert, string szEncCert)
	{
		// Matches CAInit(int)'s type 0 result of 1 without touching the stub. Because only
		// CAInit(int) updates currentCaType, after CAInit(string) the earlier number decides this
		// test; at start it is -1, so the call is forwarded.
		if (currentCaType == 0)
		{
			return 1;
		}
		return cABase.CertInit(CertType, szSignCert, szEncCert);
	}

	/// <summary>
	/// The certificate queries from here to EpGetCertSKID read whatever certificate state the
	/// current provider holds. They depend on cABase being set, and their string formats are the
	/// provider's.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetCertValidDate()
	{
		return cABase.GetCertValidDate();
	}

	/// <summary>
	/// WhichDN is passed through untouched, and the provider decides which values it accepts.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetCertDN(string WhichDN)
	{
		return cABase.GetCertDN(WhichDN);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetCertUnitName()
	{
		return cABase.GetCertUnitName();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetCertSN()
	{
		return cABase.GetCertSN();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string EpGetCertSKID()
	{
		return cABase.GetCertSKID();
	}

	/// <summary>
	/// Chooses between the provider's two device-number calls. A null or empty licence, including
	/// the default "", calls GetDeviceNum. Any other string, even " ", goes to GetDeviceNumWithLic.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetDeviceNumber(string licence = "")
	{
		if (string.IsNullOrEmpty(licence))
		{
			return cABase.GetDeviceNum();
		}
		return cABase.GetDeviceNumWithLic(licence);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetCertConext()
	{
		return cABase.GetCertConext();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetCertEncrypt()
	{
		return cABase.GetCertEncrypt();
	}

	/// <summary>
	/// Signs strData with the current provider. nDigest is a short digest code whose meaning the
	/// provider defines, unlike SignFile, which takes the hash-mode enum.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string EpSignData(string strData, short nDigest)
	{
		return cABase.SignData(strData, nDigest);
	}

	/// <summary>
	/// Verifies through the current provider without changing it. The address, port and
	/// server-verify flag are handed on as given.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string EpDataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
	{
		return cABase.DataVerify(strOrgData, strCer, StrDs, nDigest, strAddress, intPort, intSerVerify);
	}

	/// <summary>
	/// Unlike the seven-argument overload, this one builds a provider for CAType and stores it in
	/// cABase before verifying. It calls neither CAInit nor updates currentCaType, so every later
	/// static call goes to this uninitialised provider.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string EpDataVerify(int CAType, string OrgData, string Cer, string Ds)
	{
		cABase = GetCAInstance(CAType);
		return cABase.DataVerifyOnServer(OrgData, Cer, Ds);
	}

	/// <summary>
	/// The hash mode is the EpCreateTBFileHashMode enum here, while EpSignData passes a short
	/// digest code.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string SignFile(string strFileName, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode nDigest)
	{
		return cABase.SignFile(strFileName, nDigest);
	}

	/// <summary>
	/// Same argument layout as the seven-argument EpDataVerify, but with a file name in place of
	/// the original data.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string FileVerify(string strFileName, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
	{
		return cABase.FileVerify(strFileName, strCer, StrDs, nDigest, strAddress, intPort, intSerVerify);
	}

	/// <summary>
	/// Both separator strings come from the current provider and can differ after cABase is
	/// replaced.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetSeparatorC()
	{
		return cABase.GetSeparatorC();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetSeparator()
	{
		return cABase.GetSeparator();
	}

	/// <summary>
	/// Forwards all fifteen arguments unchanged. nDigest is an int here, while the other TB-file
	/// builders take a short.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFileExt(string strOrgFilePaths, int OrgFileCount, string strTBFilePath, string strZBDLCertPath, string strTBRCertsPath, string strZBBCertPath, int ZBBCertsCount, int intCryptType, int nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion)
	{
		return cABase.CreateLastTBFileExt(strOrgFilePaths, OrgFileCount, strTBFilePath, strZBDLCertPath, strTBRCertsPath, strZBBCertPath, ZBBCertsCount, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion);
	}

	/// <summary>
	/// The CreateLastTBFile family down to CreateLastTBFile_HB are thin wrappers. Each passes its
	/// arguments in order to the provider method of the same name and returns its string, so the
	/// result and whatever the provider does with the paths are decided by the provider.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFile(string strOrgFilePath, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion
		, string strFileType)
	{
		return cABase.CreateLastTBFile(strOrgFilePath, strTBFilePath, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strFileType);
	}

	/// <summary>
	/// Adds a second certificate path, strZXCertPath, right after strCertPath.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFileJSZX(string strOrgFilePath, string strTBFilePath, string strCertPath, string strZXCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion
		, string strFileType)
	{
		return cABase.CreateLastTBFileJSZX(strOrgFilePath, strTBFilePath, strCertPath, strZXCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strFileType);
	}

	/// <summary>
	/// Adds strZJSCertPath right after strCertPath, in the same position as the JSZX variant.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFileZJS(string strOrgFilePath, string strTBFilePath, string strCertPath, string strZJSCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion
		, string strFileType)
	{
		return cABase.CreateLastTBFileZJS(strOrgFilePath, strTBFilePath, strCertPath, strZJSCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strFileType);
	}

	/// <summary>
	/// The extra int after strOrgFilePath selects the provider overload of CreateLastTBFileZJS that
	/// also receives it.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFileZJS(string strOrgFilePath, int OrgFileCountstring, string strTBFilePath, string strCertPath, string strZJSCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion
		, string strSoftVersion, string strFileType)
	{
		return cABase.CreateLastTBFileZJS(strOrgFilePath, OrgFileCountstring, strTBFilePath, strCertPath, strZJSCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strFileType);
	}

	/// <summary>
	/// The extra int after strOrgFilePath selects the provider's matching CreateLastTBFile
	/// overload, so the two overloads differ only by that argument.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFile(string strOrgFilePath, int OrgFileCountstring, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion
		, string strFileType)
	{
		return cABase.CreateLastTBFile(strOrgFilePath, OrgFileCountstring, strTBFilePath, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strFileType);
	}

	/// <summary>
	/// Same as the twelve-argument CreateLastTBFile plus strPMName at the end.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFileMore(string strOrgFilePath, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strFileType, string strPMName)
	{
		return cABase.CreateLastTBFileMore(strOrgFilePath, strTBFilePath, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strFileType, strPMName);
	}

	/// <summary>
	/// Same parameter list as CreateLastTBFileMore, routed to a separately named provider method.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFile_NJSL(string strOrgFilePath, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strFileType, string strPMName)
	{
		return cABase.CreateLastTBFile_NJSL(strOrgFilePath, strTBFilePath, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strFileType, strPMName);
	}

	/// <summary>
	/// Same parameters as the twelve-argument CreateLastTBFile; only the provider method called
	/// differs.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFile_SM2(string strOrgFilePath, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strFileType)
	{
		return cABase.CreateLastTBFile_SM2(strOrgFilePath, strTBFilePath, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strFileType);
	}

	/// <summary>
	/// Same twelve parameters again, sent to the provider's CreateLastTBFile_Old.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFile_Old(string strOrgFilePath, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strFileType)
	{
		return cABase.CreateLastTBFile_Old(strOrgFilePath, strTBFilePath, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strFileType);
	}

	/// <summary>
	/// Count-taking counterpart of CreateLastTBFile_SM2, with the extra int after strOrgFilePath.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFile_SM2(string strOrgFilePath, int OrgFileCountstring, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strFileType)
	{
		return cABase.CreateLastTBFile_SM2(strOrgFilePath, OrgFileCountstring, strTBFilePath, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strFileType);
	}

	/// <summary>
	/// Same twelve parameters, sent to the provider's CreateLastTBFile_3DES.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFile_3DES(string strOrgFilePath, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strFileType)
	{
		return cABase.CreateLastTBFile_3DES(strOrgFilePath, strTBFilePath, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strFileType);
	}

	/// <summary>
	/// Count-taking counterpart of CreateLastTBFile_3DES, with the extra int after strOrgFilePath.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFile_3DES(string strOrgFilePath, int OrgFileCountstring, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strFileType)
	{
		return cABase.CreateLastTBFile_3DES(strOrgFilePath, OrgFileCountstring, strTBFilePath, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strFileType);
	}

	/// <summary>
	/// Takes a password, strPwd, before the certificate path, and ends with strSoftVersionHash
	/// where the others end with strFileType.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFile_HB(string strOrgFilePath, string strTBFilePath, string strPwd, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strSoftVersionHash)
	{
		return cABase.CreateLastTBFile_HB(strOrgFilePath, strTBFilePath, strPwd, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strSoftVersionHash);
	}

	/// <summary>
	/// Marked Obsolete, so callers get a compiler warning, but it still forwards to the provider's
	/// count-taking overload.
	/// </summary>
	[Obsolete("不支持，代码将被删除")]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFile_HB(string strOrgFilePath, int OrgFileCountstring, string strTBFilePath, string strPwd, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strSoftVersionHash)
	{
		return cABase.CreateLastTBFile_HB(strOrgFilePath, OrgFileCountstring, strTBFilePath, strPwd, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strSoftVersionHash);
	}

	/// <summary>
	/// Dictionary-based builder. Which keys are read and how RtnMsg is filled are defined by the
	/// provider. The dictionary reference is passed as is.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static NorvoBex.TBFile.RtnMsg CreateTBFile(Dictionary<string, string> dicParam)
	{
		return cABase.CreateTBFile(dicParam);
	}

	/// <summary>
	/// None of the EpCreate*File methods here reads cABase. Each creates a new
	/// App.ScriptBase2.CertificateAuthorityClient6 per call and returns the int from one of its
	/// methods. This obsolete one calls CreateLastTBFileLegacy.
	/// </summary>
	[Obsolete("删除，此方法调用不合理")]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int EpCreateZBFile(string strOrgFilePath, string strZBFilePath, string ZBFileGuid, string UserIdentifier, string ZBRPublicKey, string ZBREncryptPublicKey, string ZBFileDigitalSignal, string ZBFileDigitalSignalHash, int IsHaveCAD, string BiaoDuanNo, string BiaoDuanName,
		string UnitName, string Version, string SoftName)
	{
		App.ScriptBase2.CertificateAuthorityClient6 client = new App.ScriptBase2.CertificateAuthorityClient6();
		return client.CreateLastTBFileLegacy(strOrgFilePath, strZBFilePath, ZBFileGuid, UserIdentifier, ZBRPublicKey, ZBREncryptPublicKey, ZBFileDigitalSignal, ZBFileDigitalSignalHash, IsHaveCAD, BiaoDuanNo, BiaoDuanName, UnitName, Version, SoftName);
	}

	/// <summary>
	/// Obsolete; it adds SoftVersion and SoftVersionHash and calls ExportEncodedFile.
	/// </summary>
	[Obsolete("删除，此方法调用不合理")]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int EpCreateZBFileMore(string strOrgFilePath, string strZBFilePath, string ZBFileGuid, string UserIdentifier, string ZBRPublicKey, string ZBREncryptPublicKey, string ZBFileDigitalSignal, string ZBFileDigitalSignalHash, int IsHaveCAD, string BiaoDuanNo, string BiaoDuanName,
		string UnitName, string Version, string SoftName, string SoftVersion, string SoftVersionHash)
	{
		App.ScriptBase2.CertificateAuthorityClient6 client = new App.ScriptBase2.CertificateAuthorityClient6();
		return client.ExportEncodedFile(strOrgFilePath, strZBFilePath, ZBFileGuid, UserIdentifier, ZBRPublicKey, ZBREncryptPublicKey, ZBFileDigitalSignal, ZBFileDigitalSignalHash, IsHaveCAD, BiaoDuanNo, BiaoDuanName, UnitName, Version, SoftName, SoftVersion, SoftVersionHash);
	}

	/// <summary>
	/// The extra string arguments CAType and PlatFormCode select ExportEncodedFileWithSecondHash.
	/// CAType here is a string passed through, not the int type number CAInit uses.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int EpCreateZBFileMore(string strOrgFilePath, string strZBFilePath, string ZBFileGuid, string UserIdentifier, string ZBRPublicKey, string ZBREncryptPublicKey, string ZBFileDigitalSignal, string ZBFileDigitalSignalHash, int IsHaveCAD, string BiaoDuanNo, string BiaoDuanName,
		string UnitName, string Version, string SoftName, string SoftVersion, string SoftVersionHash, string CAType, string PlatFormCode)
	{
		App.ScriptBase2.CertificateAuthorityClient6 client = new App.ScriptBase2.CertificateAuthorityClient6();
		return client.ExportEncodedFileWithSecondHash(strOrgFilePath, strZBFilePath, ZBFileGuid, UserIdentifier, ZBRPublicKey, ZBREncryptPublicKey, ZBFileDigitalSignal, ZBFileDigitalSignalHash, IsHaveCAD, BiaoDuanNo, BiaoDuanName, UnitName, Version, SoftName, SoftVersion, SoftVersionHash, CAType, PlatFormCode);
	}

	/// <summary>
	/// Obsolete; it inserts PMName before SoftVersion and calls PackFile.
	/// </summary>
	[Obsolete("删除，此方法调用不合理")]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int EpCreateZBFileExMore(string strOrgFilePath, string strZBFilePath, string ZBFileGuid, string UserIdentifier, string ZBRPublicKey, string ZBREncryptPublicKey, string ZBFileDigitalSignal, string ZBFileDigitalSignalHash, int IsHaveCAD, string BiaoDuanNo, string BiaoDuanName,
		string UnitName, string Version, string SoftName, string PMName, string SoftVersion, string SoftVersionHash)
	{
		App.ScriptBase2.CertificateAuthorityClient6 client = new App.ScriptBase2.CertificateAuthorityClient6();
		return client.PackFile(strOrgFilePath, strZBFilePath, ZBFileGuid, UserIdentifier, ZBRPublicKey, ZBREncryptPublicKey, ZBFileDigitalSignal, ZBFileDigitalSignalHash, IsHaveCAD, BiaoDuanNo, BiaoDuanName, UnitName, Version, SoftName, PMName, SoftVersion, SoftVersionHash);
	}

	/// <summary>
	/// Obsolete; it calls PackFileWithSignature, the same method EpCreateDYFile reaches with empty
	/// version strings.
	/// </summary>
	[Obsolete("删除，此方法调用不合理")]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int EpCreateDYFileMore(string strOrgFilePath, string strDYFilePath, string DYGuid, string UserIdentifier, string ZBRPublicKey, string ZBREncryptPublicKey, string DYFileDigitalSignal, string DYFileDigitalSignalHash, int IsHaveCAD, string BiaoDuanNo, string BiaoDuanName,
		string UnitName, string Version, string SoftName, string SoftVersion, string SoftVersionHash)
	{
		App.ScriptBase2.CertificateAuthorityClient6 client = new App.ScriptBase2.CertificateAuthorityClient6();
		return client.PackFileWithSignature(strOrgFilePath, strDYFilePath, DYGuid, UserIdentifier, ZBRPublicKey, ZBREncryptPublicKey, DYFileDigitalSignal, DYFileDigitalSignalHash, IsHaveCAD, BiaoDuanNo, BiaoDuanName, UnitName, Version, SoftName, SoftVersion, SoftVersionHash);
	}

	/// <summary>
	/// With CAType and PlatFormCode appended, it calls PackFileWithDoubleHash instead of
	/// PackFileWithSignature.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int EpCreateDYFileMore(string strOrgFilePath, string strDYFilePath, string DYGuid, string UserIdentifier, string ZBRPublicKey, string ZBREncryptPublicKey, string DYFileDigitalSignal, string DYFileDigitalSignalHash, int IsHaveCAD, string BiaoDuanNo, string BiaoDuanName,
		string UnitName, string Version, string SoftName, string SoftVersion, string SoftVersionHash, string CAType, string PlatFormCode)
	{
		App.ScriptBase2.CertificateAuthorityClient6 client = new App.ScriptBase2.CertificateAuthorityClient6();
		return client.PackFileWithDoubleHash(strOrgFilePath, strDYFilePath, DYGuid, UserIdentifier, ZBRPublicKey, ZBREncryptPublicKey, DYFileDigitalSignal, DYFileDigitalSignalHash, IsHaveCAD, BiaoDuanNo, BiaoDuanName, UnitName, Version, SoftName, SoftVersion, SoftVersionHash, CAType, PlatFormCode);
	}

	/// <summary>
	/// Obsolete. It takes no encryption public key or CAD flag, unlike the ZB and DY builders, and
	/// calls WriteTimestampedFileRecord.
	/// </summary>
	[Obsolete("删除，此方法调用不合理")]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int EpCreateBDFile(string strOrgFilePath, string strBDFilePath, string BDGuid, string UserIdentifier, string ZBRPublicKey, string BDFileDigitalSignal, string BDFileDigitalSignalHash, string BiaoDuanNo, string BiaoDuanName, string UnitName, string Version, string SoftName)
	{
		App.ScriptBase2.CertificateAuthorityClient6 client = new App.ScriptBase2.CertificateAuthorityClient6();
		return client.WriteTimestampedFileRecord(strOrgFilePath, strBDFilePath, BDGuid, UserIdentifier, ZBRPublicKey, BDFileDigitalSignal, BDFileDigitalSignalHash, BiaoDuanNo, BiaoDuanName, UnitName, Version, SoftName);
	}

	/// <summary>
	/// The CAType/PlatFormCode overload calls WriteTimestampedFileRecordWithSeal.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int EpCreateBDFile(string strOrgFilePath, string strBDFilePath, string BDGuid, string UserIdentifier, string ZBRPublicKey, string BDFileDigitalSignal, string BDFileDigitalSignalHash, string BiaoDuanNo, string BiaoDuanName, string UnitName, string Version, string SoftName,
		string CAType, string PlatFormCode)
	{
		App.ScriptBase2.CertificateAuthorityClient6 client = new App.ScriptBase2.CertificateAuthorityClient6();
		return client.WriteTimestampedFileRecordWithSeal(strOrgFilePath, strBDFilePath, BDGuid, UserIdentifier, ZBRPublicKey, BDFileDigitalSignal, BDFileDigitalSignalHash, BiaoDuanNo, BiaoDuanName, UnitName, Version, SoftName, CAType, PlatFormCode);
	}

	/// <summary>
	/// Obsolete. It behaves like EpCreateDYFileMore with empty strings for SoftVersion and
	/// SoftVersionHash.
	/// </summary>
	[Obsolete("删除，此方法调用不合理")]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int EpCreateDYFile(string strOrgFilePath, string strDYFilePath, string DYGuid, string UserIdentifier, string ZBRPublicKey, string ZBREncryptPublicKey, string DYFileDigitalSignal, string DYFileDigitalSignalHash, int IsHaveCAD, string BiaoDuanNo, string BiaoDuanName,
		string UnitName, string Version, string SoftName)
	{
		App.ScriptBase2.CertificateAuthorityClient6 client = new App.ScriptBase2.CertificateAuthorityClient6();
		return client.PackFileWithSignature(strOrgFilePath, strDYFilePath, DYGuid, UserIdentifier, ZBRPublicKey, ZBREncryptPublicKey, DYFileDigitalSignal, DYFileDigitalSignalHash, IsHaveCAD, BiaoDuanNo, BiaoDuanName, UnitName, Version, SoftName, "", "");
	}

	/// <summary>
	/// Obsolete; it forwards to the provider's four-argument DecryptFile and returns its bool.
	/// </summary>
	[Obsolete("请产品组删除,使用EpDecryptFile(string strEncFile, string strSourceFile, string strSK, AlvorioCAType.EpCreateTBFileAlgorithm Algorithm, int iTechOrEconFlag, int iTotalFileCount)方法")]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static bool EpDecryptFile(string strEncName, string strSourceFile, string strSK, string strVerify)
	{
		return cABase.DecryptFile(strEncName, strSourceFile, strSK, strVerify);
	}

	/// <summary>
	/// Obsolete; it forwards iTechOrEconFlag, with an empty string as the provider's fourth
	/// argument.
	/// </summary>
	[Obsolete("请产品组删除,使用EpDecryptFile(string strEncFile, string strSourceFile, string strSK, AlvorioCAType.EpCreateTBFileAlgorithm Algorithm, int iTechOrEconFlag, int iTotalFileCount)方法")]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static bool EpDecryptFile(string strEncName, string strSourceFile, string strSK, string strVerify, int iTechOrEconFlag)
	{
		return cABase.DecryptFile(strEncName, strSourceFile, strSK, "", iTechOrEconFlag);
	}

	/// <summary>
	/// This overload returns the provider's string rather than a bool. It fills the provider's
	/// remaining arguments with a fixed string-table entry, EpCreateTBFileOrgFileType.OrgFile and
	/// 0L, so callers cannot vary those three.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string EpDecryptFile(string strEncFile, string strSourceFile, string strSK, NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm Algorithm, int iTechOrEconFlag, int iTotalFileCount)
	{
		return cABase.DecryptFile(strEncFile, strSourceFile, strSK, Algorithm, iTechOrEconFlag, iTotalFileCount, StringTable.StringTable.GetString2(144), NorvoBex.AlvorioCAType.EpCreateTBFileOrgFileType.OrgFile, 0L);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetEncryptSK(string strData, string strCertPath)
	{
		return cABase.GetEncryptSK(strData, strCertPath);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetDecryptSK(string strData)
	{
		return cABase.GetDecryptSK(strData);
	}

	/// <summary>
	/// Hardware getters are split by source. GetMACAddr, EpGetCPUID, GetMotherBoardSerialNumber,
	/// GetBiosID and GetCurrentMachineKey2 ask the provider. EpGetHardDiskID, GetMac and the
	/// iWeb-named getters call NorvoBex.ComFunction and do not touch cABase.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetMACAddr()
	{
		return cABase.GetMACAddr();
	}

	/// <summary>
	/// Goes to the same ComFunction method as GetiWeboaHardDeskID4WMI.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string EpGetHardDiskID()
	{
		return NorvoBex.ComFunction.GetHardDiskID();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string EpGetCPUID()
	{
		return cABase.GetCPUID();
	}

	/// <summary>
	/// Hashes the provider's machine key: GetCurrentMachineKey2 fetches it from cABase, and
	/// ComFunction.HashString encodes it as UTF-8 and hashes it with the given mode, MD5 unless the
	/// caller passes another EpCreateTBFileHashMode. Values compared across calls must use the same
	/// mode, since a different mode gives a different string.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetCurrentMachineKey(NorvoBex.AlvorioCAType.EpCreateTBFileHashMode algorithm = NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.MD5)
	{
		return NorvoBex.ComFunction.HashString(GetCurrentMachineKey2(), System.Text.Encoding.UTF8, algorithm);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetHostName()
	{
		return NorvoBex.ComFunction.GetHostName();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetiWebOAIp()
	{
		return NorvoBex.ComFunction.GetiWebOAIp();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetActiveIp()
	{
		return NorvoBex.ComFunction.GetActiveIp();
	}

	/// <summary>
	/// mode is passed to ComFunction unchanged.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetiWebOAMac(string mode)
	{
		return NorvoBex.ComFunction.GetiWebOAMac(mode);
	}

	/// <summary>
	/// Fixed to mode "1"; same as GetiWebOAMac("1").
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetiWebOAMacExt()
	{
		return NorvoBex.ComFunction.GetiWebOAMac("1");
	}

	/// <summary>
	/// Returns the first comma-separated entry of the full CPU list: "A,B" gives "A". A list with
	/// no comma is returned whole. An empty string gives "", because Split always yields at least
	/// one element.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetiWeboaCPUID()
	{
		return NorvoBex.ComFunction.GetiWeboaCPUIDAll().Split(',')[0];
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetiWeboaCPUIDAll()
	{
		return NorvoBex.ComFunction.GetiWeboaCPUIDAll();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetiWeboaHDAll()
	{
		return NorvoBex.ComFunction.GetiWeboaHDAll();
	}

	/// <summary>
	/// Same ComFunction call as EpGetHardDiskID despite the different name.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetiWeboaHardDeskID4WMI()
	{
		return NorvoBex.ComFunction.GetHardDiskID();
	}

	/// <summary>
	/// Comes from ComFunction, while GetMotherBoardSerialNumber asks the provider, so the two come
	/// from different sources.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetiWeboaMotherBoardSerialNumber()
	{
		return NorvoBex.ComFunction.GetiWeboaMotherBoardSerialNumber();
	}

	// The file store on the key of the current driver (iWebNet's "ukin", "ukfileex", "ukdel",
	// "ukwritestr"): "1" for yes or done, "0" otherwise.

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string IsUKIn()
	{
		return cABase.IsUKIn();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string IsFileExists(string fileName)
	{
		return cABase.IsFileExists(fileName);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string DeleteFile(string fileName)
	{
		return cABase.DeleteFile(fileName);
	}

	/// <summary>
	/// content stays a string at this layer; any conversion to bytes happens in the provider.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string WriteFile(string fileName, string content)
	{
		return cABase.WriteFile(fileName, content);
	}

	/// <summary>
	/// Unlike GetMACAddr, this goes to ComFunction with a mode string and does not depend on the
	/// provider.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetMac(string mode)
	{
		return NorvoBex.ComFunction.GetMac(mode);
	}

	/// <summary>
	/// Raw machine key from the provider; GetCurrentMachineKey hashes this value.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetCurrentMachineKey2()
	{
		return cABase.GetCurrentMachineKey();
	}

	/// <summary>
	/// DQCode is passed unchanged to ComFunction; no provider is involved.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetDriverVersion(string DQCode)
	{
		return NorvoBex.ComFunction.GetDriverVersion(DQCode);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetMotherBoardSerialNumber()
	{
		return cABase.GetMotherBoardSerialNumber();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetBiosID()
	{
		return cABase.GetBiosID();
	}

	/// <summary>
	/// Without an Encoding argument the provider chooses how the text is encoded; the overload
	/// below lets the caller fix it.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string EncryptStr(string Mac, string Pwd)
	{
		return cABase.EncryptStr(Mac, Pwd);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string EncryptStr(string Mac, string Pwd, System.Text.Encoding e)
	{
		return cABase.EncryptStr(Mac, Pwd, e);
	}

	/// <summary>
	/// Besides the returned string, the provider receives strOut, a StringBuilder the caller owns
	/// and can read after the call.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string DecryptEx(string MacCry, System.Text.StringBuilder strOut)
	{
		return cABase.DecryptEx(MacCry, strOut);
	}

	/// <summary>
	/// Hashes through ComFunction.GetSHA1Hash rather than the provider. The result does not change
	/// with the CA type, and no hash mode can be chosen.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string HashFile(string strFileName)
	{
		return NorvoBex.ComFunction.GetSHA1Hash(strFileName);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static bool IsPersionalKey()
	{
		return cABase.IsPersionalKey();
	}

	/// <summary>
	/// StrPwd goes straight to the provider, and the int status code is the provider's own.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int Ep_CheckUserPin(string StrPwd)
	{
		return cABase.CheckUserPin(StrPwd);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CheckKey()
	{
		// Only type 133, as recorded by CAInit(int), reaches the provider. Every other
		// currentCaType, including the initial -1, returns the fixed Chinese instruction text
		// below instead of a key status.
		if (currentCaType == 133)
		{
			return cABase.CheckKey();
		}
		return "检查是否是IE保护模式,请正确安装控件";
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int Ep_GetCerType()
	{
		return cABase.GetCerType();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetCertSubject()
	{
		return cABase.GetCertSubject();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetDevCompany()
	{
		return cABase.GetDevCompany();
	}

	/// <summary>
	/// A separate provider call from GetCurrentMachineKey2, and it is not hashed here.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetCurrentMachineKeyExt()
	{
		return cABase.GetCurrentMachineKeyExt();
	}

	/// <summary>
	/// The seal methods from here to MakeNewSeal call ComFunction directly with their area type or
	/// info strings and the licence, so they do not touch cABase.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetEpSealData(int AreaType, string lic)
	{
		return NorvoBex.ComFunction.GetEpSealData(AreaType, lic);
	}

	/// <summary>
	/// imgdata is passed as a string; any decoding of it happens in ComFunction.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string MakeSeal(int AreaType, string imgdata, string lic)
	{
		return NorvoBex.ComFunction.MakeSeal(AreaType, imgdata, lic);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string ModSeal(int AreaType, string imgdata, string lic)
	{
		return NorvoBex.ComFunction.ModSeal(AreaType, imgdata, lic);
	}

	/// <summary>
	/// Takes user and seal info strings in place of an area type and image data.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string MakeNewSeal(string UserInfo, string SealInfo, string Lic)
	{
		return NorvoBex.ComFunction.MakeNewSeal(UserInfo, SealInfo, Lic);
	}

	/// <summary>
	/// Runs once before the class is first used. Setting currentCaType to -1 keeps EpCertInit from
	/// treating the uninitialised state as the type 0 stub, which the int default 0 would do.
	/// CATYPE_URLPROTOCOL gets 999, the switch case used by the EPBS redirect.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	static AlvoRioCA()
	{
		currentCaType = -1;
		CATYPE_URLPROTOCOL = 999;
	}
}
