using System;
using System.Collections.Generic;
using System.Text;

public class AlvoRioCA
{
	public static NorvoBex.CABase cABase;

	private static int currentCaType;

	public static int CATYPE_URLPROTOCOL;

	private Dictionary<string, string> extInfoKey;

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int CAInit(int CAType)
	{
		// The type is recorded before the driver is built, so EpCertInit and CheckKey see the new
		// type even if building or initialising the driver throws.
		currentCaType = CAType;
		// This replaces the one static driver that every other static member of this class uses.
		// There is one driver per process, so in a web host all requests share whatever was set
		// last.
		cABase = GetCAInstance(CAType);
		// Type 0 is reported as initialised without calling the driver's CAInit. EpCertInit also
		// short-circuits for type 0, so together they skip device initialisation.
		if (CAType == 0)
		{
			return 1;
		}
		// CAType must map to a driver here. Types that GetCAInstance maps to null, or that fall to
		// an unknown default, leave cABase null, and this call then has nothing to dispatch to.
		return cABase.CAInit(CAType);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int CAInit(string ImpName)
	{
		// The true argument makes Type.GetType throw when the name cannot be resolved. The "as"
		// cast yields null when the type is not a CABase.
		cABase = Activator.CreateInstance(Type.GetType(ImpName, true)) as NorvoBex.CABase;
		// currentCaType is left untouched here. It keeps the value from an earlier CAInit(int), or
		// -1 if there was none, and EpCertInit and CheckKey still branch on it.
		return cABase.CAInit(-1);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static NorvoBex.CABase GetCAInstance(int CAType)
	{
		NorvoBex.CABase instance = null;
		switch (CAType)
		{
			// These numbers are deliberately mapped to no driver. Callers get null back for them,
			// the same as for an unrecognised type.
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
			case 0:
				instance = new CertDeviceStubs.StubCertDevice();
				break;
			case 1:
				instance = new CertificateBridge24.JitSignCertProvider();
				break;
			case 2:
				instance = new App.ScriptBase2.CertificateAuthorityClient6();
				break;
			case 3:
				instance = new CertificateBridge47.CertificateAuthorityClient6();
				break;
			case 4:
				instance = new CertificateBridge3.CertificateDeviceAdapter();
				break;
			case 5:
				instance = new CertSigning3.ComCertSigner();
				break;
			case 6:
				instance = new CaCertificateProvider.CertificateComProvider();
				break;
			case 7:
				instance = new CertificateBridge43.CaComProvider();
				break;
			case 8:
				instance = new Hnca.CaProvider.HncaCaProvider();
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
				instance = new CertificateSigning11.CaCertificateService();
				break;
			case 13:
				instance = new CertificateClient3.CertificateProvider13();
				break;
			case 14:
				instance = new CertificateBridge31.JitCertificateAdapter();
				break;
			// Several type numbers share one driver class: 15 and 25, 17 and 24, 27 and 28, and 51
			// and 52. Changing one of these entries changes every number in the pair.
			case 15:
			case 25:
				instance = new CertificateBridge51.CaCertificateService();
				break;
			case 17:
			case 24:
				instance = new CertificateProvider3.CaCertificateProvider3();
				break;
			case 18:
				instance = new CertProvider.CaCertProvider();
				break;
			case 19:
				instance = new CertificateClient6.ClientCertificateProvider();
				break;
			case 20:
				instance = new CertificateBridge19.ComCertificateProvider();
				break;
			case 22:
				instance = new CaProviderBaseLib.CaCertificateProvider3();
				break;
			case 23:
				instance = new CertBridge.CaComAdapter();
				break;
			case 26:
				instance = new NorvoBex.HEBCA.HEBCAImp();
				break;
			case 27:
			case 28:
				instance = new NorvoBex.GALNEVO.GALNEVOImp();
				break;
			case 29:
				instance = new CertificateBridge36.CertificateProvider13();
				break;
			case 30:
				instance = new CertificateProvider11.CertificateAuthorityAdapter4();
				break;
			case 32:
				instance = new CaProviders2.LegacyCaProvider();
				break;
			case 33:
				instance = new CaAuthentication.CaDataVerifier();
				break;
			case 35:
				instance = new CertificateAgent5.ComCertificateClient();
				break;
			case 36:
				instance = new CertificateCom2.ComCaProvider();
				break;
			case 37:
				instance = new CaProvider.DeviceCertProvider();
				break;
			case 38:
				instance = new ComCaProviders.ComDocEditCaProvider();
				break;
			case 39:
				instance = new CaProviderBridge.LegacyCaProvider();
				break;
			case 40:
				instance = new CertificateAdapters4.JlCertificateProvider();
				break;
			case 41:
				instance = new NorvoBex.WELRIRA.WELRIRAImp();
				break;
			case 42:
				instance = new App.CertificateClient.CaCertificateClient();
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
				instance = new CertificateBridge6.CertificateComBridge3();
				break;
			case 50:
				instance = new CertificateBridge15.CertificateAuthorityAdapter4();
				break;
			case 51:
			case 52:
				instance = new pbtlTtGMlRyfjCpxFmH.SharedCaProvider();
				break;
			case 53:
				instance = new CaSealControls.LegacySealProvider();
				break;
			case 54:
				// When running inside an ASP.NET request, a different class is used than in a
				// desktop process. Types 104, 138, 233, 264, 276 and 293 follow the same split, so
				// the same number can give different drivers on server and client.
				if (System.Web.HttpContext.Current != null)
				{
					instance = new CertClientBridge.CertClientProvider();
				}
				else
				{
					instance = new App.CertSafe.CertSafeProvider();
				}
				break;
			case 55:
				instance = new CertificateBridge5.CertificateSigner();
				break;
			case 56:
				instance = new CertificateBridge12.CertificateProvider13();
				break;
			case 57:
				instance = new CertSignerProvider.CertAuthorityAdapter();
				break;
			case 58:
				instance = new CertificateAdapters2.DS20CertificateProvider();
				break;
			case 59:
				instance = new CaSigningControls.LegacySignerProvider();
				break;
			case 60:
				instance = new CaCertificateProviders.SoftwareCertificateProvider();
				break;
			case 61:
				instance = new CertAdapter2.CertificateAdapter8();
				break;
			case 62:
				instance = new CertificateSigning3.CaSignatureProvider();
				break;
			case 63:
				instance = new CaClientAdapter.UsbKeyCertificateProvider();
				break;
			case 64:
				instance = new App.LegacyCa.LegacyCaProvider();
				break;
			case 65:
				instance = new App.CaClient.CaClientProvider();
				break;
			case 66:
				instance = new NorvoBex.TELROVIK.TELROVIKImp();
				break;
			case 67:
				instance = new CertificateClient4.CaCertificateProvider3();
				break;
			case 68:
				instance = new CertificateBridge27.CertProvider3();
				break;
			case 69:
				instance = new CertificateAuthority.ComAdapters.ComCaDriver();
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
				instance = new CaClient4.CaCertificateClient();
				break;
			case 74:
				instance = new CertificateAuthority2.CaCertificateProvider3();
				break;
			case 75:
				instance = new CaComBridge.CertComAdapter();
				break;
			case 76:
				instance = new CertificateProviders4.CertificateProvider13();
				break;
			case 77:
				instance = new CertificateAuthorityClient4.CertAuthorityPlugin2();
				break;
			case 78:
				instance = new SignatureCertificates2.CertificateBridge47();
				break;
			case 79:
				instance = new CertificateBridge21.ComCertificateProvider();
				break;
			case 80:
				instance = new CertificateBridge45.CertificateDevice();
				break;
			case 81:
				instance = new CertificateBridge25.ComCertificateProvider();
				break;
			case 82:
				instance = new CertificateBridge37.ComCertificateProvider();
				break;
			case 83:
				instance = new CaBridge.CertificateAuthorityBridge5();
				break;
			case 84:
				instance = new CertificateSigning5.CertificateSigner();
				break;
			case 85:
				instance = new CertificateAuthority5.CaCertProvider();
				break;
			case 86:
				instance = new CertificateBridge34.CaCertificateAdapter2();
				break;
			case 87:
				instance = new CertificateAuthorityBridge.ComCaProvider();
				break;
			case 88:
				instance = new App.CertificateProvider.ComCertificateProvider();
				break;
			case 89:
				instance = new CertificateAuthorityAdapter.CertificateAuthorityProvider2();
				break;
			case 90:
				instance = new CertificateAdapters3.CertificateComAdapter();
				break;
			case 91:
				instance = new CertificateSigning8.CertificateProvider13();
				break;
			case 92:
				instance = new ReceiptTemplates.ReceiptLayoutTemplate();
				break;
			case 93:
				instance = new CaCertificatePlugin.ComCertificateCa();
				break;
			case 94:
				instance = new CaProviders3.CertAuthorityProvider();
				break;
			case 95:
				instance = new CertSigning2.SignCaProvider();
				break;
			case 96:
				instance = new CertificateBridge39.ComCertificateProvider();
				break;
			case 97:
				instance = new NorvoBex.ELSATOR.ELSATORImp();
				break;
			case 98:
				instance = new CertificateAdapter3.CertAuthorityAdapter();
				break;
			case 99:
				instance = new ClientPageTemplates.ClientPageProvider();
				break;
			case 100:
				instance = new App.ClientScripts2.ClientScriptProvider();
				break;
			case 101:
				instance = new CertificateProvider10.CaCertificateProvider3();
				break;
			case 102:
				instance = new CertDeviceAdapter.ComCertDevice();
				break;
			case 103:
				instance = new SignatureClient2.CertificateClientProfile();
				break;
			case 104:
				if (System.Web.HttpContext.Current != null)
				{
					instance = new CertSigning4.CertCardProvider();
				}
				else
				{
					instance = new CertificateBridge23.CaCertificateAdapter2();
				}
				break;
			case 105:
				instance = new CertificateProvider13.CaCertificateClient();
				break;
			case 106:
				instance = new App.Security.SzcaKeyProvider();
				break;
			case 107:
				instance = new CaCertAdapter.CertProvider3();
				break;
			case 108:
				instance = new CertificateProvider5.CaCertificateProvider3();
				break;
			case 109:
				instance = new CaBridge2.ComCaProvider();
				break;
			case 111:
				instance = new App.LegacyClientScripts2.LegacyClientScriptLayout();
				break;
			case 112:
				instance = new CertificateSigning2.CertificateSignProvider();
				break;
			case 113:
				instance = new CertificateAuthorityClient5.ComCertificateAuthority();
				break;
			case 114:
				instance = new CertificateBridge40.CertificateProvider13();
				break;
			case 116:
				instance = new App.ClientScripts3.ClientScriptLayout();
				break;
			case 117:
				instance = new CertificateProvider6.CaCertificateProvider3();
				break;
			case 118:
				instance = new CertificateSigning7.CertificateAuthorityProvider2();
				break;
			case 120:
				instance = new CertificateAuthority4.CertificateAuthorityProvider2();
				break;
			case 121:
				instance = new CertificateAdapters.ComCertificateProvider();
				break;
			case 122:
				instance = new CertificateClient5.CertSignatureProvider();
				break;
			case 124:
				instance = new CertComBridge.ComCertificateProvider();
				break;
			case 125:
				instance = new CertificateBridge42.CertificateAuthorityClient6();
				break;
			case 126:
				instance = new CertificateProvider4.CertificateProvider13();
				break;
			case 127:
				instance = new CaCertificates3.CertificateProvider13();
				break;
			case 128:
				instance = new Certificates.Client.CertificateClient12();
				break;
			case 129:
				instance = new CaClient.ComCaClient();
				break;
			case 132:
				instance = new CertProvider2.CaCertProvider();
				break;
			case 133:
				instance = new ComCertificate.ComCertificateProvider();
				break;
			case 134:
				instance = new CaClient6.CertificateAuthorityAdapter4();
				break;
			case 135:
				instance = new CaClient5.CaClientAdapter2();
				break;
			case 136:
				instance = new CertificateBridge35.ComCertificateProvider();
				break;
			case 137:
				instance = new CaDeviceProviders.CaDeviceProvider();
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
				instance = new CertificateAuthorityBridge3.CertificateAuthorityAdapter4();
				break;
			case 140:
				instance = new CertificateProvider9.ComCertificateProvider();
				break;
			case 141:
				instance = new NorvoBex.JLAXCA.JLAXCAImp();
				break;
			case 142:
				instance = new CertificateAgentApp.CertificateAgent5();
				break;
			case 143:
				instance = new CertAuthorityPlugin.CaCertificateProvider3();
				break;
			case 144:
				instance = new CaClient2.CaClientProvider();
				break;
			case 145:
				instance = new CaProviders.CaSignProvider();
				break;
			case 146:
				instance = new CaDeviceProviders2.ComDeviceCaProvider();
				break;
			case 147:
				instance = new CertificateAdapter7.ComCertificateAdapter();
				break;
			case 149:
				instance = new CertSignature.CertSignProvider();
				break;
			case 150:
				instance = new CertificateAuthorityBridge4.PtaCaProvider();
				break;
			case 151:
				instance = new SignXCa.SignXCertProvider();
				break;
			case 152:
				instance = new CertificateAuthorityBridge2.CaCertificateClient();
				break;
			case 153:
				instance = new CertificateBridge52.CertificateComClient();
				break;
			case 154:
				instance = new CertificateAuthority.Bridge.CaComAdapter();
				break;
			case 155:
				instance = new CertificateBridge26.CaCertAdapter2();
				break;
			case 156:
				instance = new CertDeviceClient.CertDeviceProvider();
				break;
			case 157:
				instance = new CaClientProviders.DefaultCaProvider();
				break;
			case 158:
				instance = new Certificates2.CertificateDevice();
				break;
			case 159:
				instance = new CertificateAuthority3.CaClient6();
				break;
			case 160:
				instance = new CaCertificates4.CertProviderAdapter();
				break;
			case 161:
				instance = new CaSignatures.CaSignatureProvider();
				break;
			case 162:
				instance = new NorvoBex.SOLSANIA.SOLSANIAImp();
				break;
			case 163:
				instance = new CertificateProvider.CaCertificateProvider3();
				break;
			case 165:
				instance = new CertificateCom.ComCertificateProvider();
				break;
			case 166:
				instance = new CertificateClient9.CaProvider3();
				break;
			case 167:
				instance = new CertificateAuthority7.CertificateProvider13();
				break;
			case 168:
				instance = new UKeyCertificate.UKeyCertificateProvider();
				break;
			case 169:
				instance = new CertificateAgent2.ComCertificateProvider();
				break;
			case 170:
				instance = new CertificateClient14.CaCertificateProvider3();
				break;
			case 171:
				instance = new CertificateProviders.CertificateAuthority8();
				break;
			case 172:
				instance = new TokenCertificates.TokenCertificateProvider();
				break;
			case 173:
				instance = new KeyAuthProvider.CaKeyProvider();
				break;
			case 174:
				instance = new CertificateBridge7.CertificateProvider13();
				break;
			case 175:
				instance = new CertificateBridge4.CertificateCaProvider();
				break;
			case 176:
				instance = new CaIntegration.CaProviderAdapter();
				break;
			case 177:
				instance = new CertificateSigning.ComCertificateProvider();
				break;
			case 178:
				instance = new CertificateProviders2.CertificateCaProvider();
				break;
			case 179:
				instance = new CertificateAdapter5.CertificateProvider13();
				break;
			case 180:
				instance = new CertificateAuthorityClient2.CaCertificateProvider3();
				break;
			case 181:
				instance = new Certificates.CertificateAgent5();
				break;
			case 182:
				instance = new CaCertificates6.CertificateProvider13();
				break;
			case 183:
				instance = new SignatureProvider2.CaSignatureProvider();
				break;
			case 184:
				instance = new CertificateBridge50.CertificateProvider13();
				break;
			case 185:
				instance = new CertificateClient13.CertificateAgent5();
				break;
			case 186:
				instance = new CaClientBridge.CaSignerProvider();
				break;
			case 187:
				instance = new CertificateBridge16.CertificateProvider13();
				break;
			case 188:
				instance = new CertificateAgent3.CaComBridge2();
				break;
			case 189:
				instance = new CertificateSigning6.CertDeviceBridge();
				break;
			case 190:
				instance = new CertDevice2.CertDeviceAdapter2();
				break;
			case 191:
				instance = new SignatureProvider.CertificateProvider13();
				break;
			case 192:
				instance = new CertificateAdapter6.DefaultCertProvider();
				break;
			case 193:
				instance = new CaCertificates.CaCertificateProvider3();
				break;
			case 194:
				instance = new CertificateBridge13.ComCertificateProvider();
				break;
			case 195:
				instance = new CertificateAdapter2.CaCertificateProvider3();
				break;
			case 196:
				instance = new ClientSigning.Bridge.SignatureClientProvider();
				break;
			case 197:
				instance = new CertSeal.CertSealProvider();
				break;
			case 198:
				instance = new CertificateClient10.BjcaCertProvider();
				break;
			case 199:
				instance = new CertificateBridge18.CertificateProvider13();
				break;
			case 200:
				instance = new Certificates.Adapter.CaCertificateProvider3();
				break;
			case 201:
				instance = new CertificateClientProvider.ClientCertificateProvider();
				break;
			case 202:
				instance = new CertificateBridge.CertDeviceAdapter2();
				break;
			case 203:
				instance = new ClientVerification.ServerCertVerifier();
				break;
			case 204:
				instance = new CaVerification.CaVerifier();
				break;
			case 205:
				instance = new CertAgent.CertAgentClient();
				break;
			case 206:
				instance = new ClientScripts2.ScriptProvider();
				break;
			case 207:
				instance = new CertificateService.ComCertProvider();
				break;
			case 208:
				instance = new CertificateClient15.CaComponent();
				break;
			case 209:
				instance = new CertificateAuthorityAdapter2.ComCertificateProvider();
				break;
			case 210:
				instance = new CertificateAdapter4.ComCertProvider();
				break;
			case 211:
				instance = new CertBridge2.CertificateSigner();
				break;
			case 212:
				instance = new CertificateVerification.Legacy.ComCaSignClient();
				break;
			case 213:
				instance = new SignatureCertificates.CertificateProvider13();
				break;
			case 214:
				instance = new App.ScriptBase.CertificateCaProvider();
				break;
			case 215:
				instance = new NorvoBex.XJJYCA.XJJYCAImp();
				break;
			case 216:
				instance = new SignatureVerification2.CaVerificationHandler();
				break;
			case 217:
				instance = new CertificateSigning9.CertificateSigner();
				break;
			case 218:
				instance = new CertificateAdapters5.CertificateProvider13();
				break;
			case 219:
				instance = new App.Signing.SignatureCertProvider();
				break;
			case 221:
				instance = new App.Certificates4.CertificateClient12();
				break;
			case 222:
				instance = new NorvoBex.SELVINIA.SELVINIAImp();
				break;
			case 223:
				instance = new CertificateAuthority6.CertificateAuthorityClient6();
				break;
			case 224:
				instance = new CaProviderPlugin.CaProvider3();
				break;
			case 225:
				instance = new CaCertificates2.CertificateProvider13();
				break;
			case 226:
				instance = new CryptoKitBridge.CryptoKitCertProvider();
				break;
			case 227:
				instance = new CertificateAgent4.CaSignatureProvider();
				break;
			case 228:
				instance = new UsbKeyCa.KeyCertificateProvider();
				break;
			case 229:
				instance = new CertificateBridge22.CaCertificateProvider3();
				break;
			case 230:
				instance = new CertificateAuthority.CryptoKitClient.CaKitProvider();
				break;
			case 231:
				instance = new CaCertificateClient.CaCertificateProvider3();
				break;
			case 232:
				instance = new Security.Certificates2.CertificateAgent5();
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
				instance = new CertificateAdapter.CertificateProvider13();
				break;
			case 236:
				instance = new CertificateInterop.CertificateGateway2();
				break;
			case 237:
				instance = new CertificateBridge10.CaProvider3();
				break;
			case 238:
				instance = new CertificateBridge20.CaCertProvider();
				break;
			case 239:
				instance = new NorvoBex.FENMETRO.FENMETROImp();
				break;
			case 240:
				instance = new NorvoBex.XSBZBDCA.XSBZBDCAImp();
				break;
			case 241:
				instance = new DocEditIntegration.DocEditClientProvider();
				break;
			case 242:
				instance = new CertificateAuthorityClient3.CertificateAuthorityProvider2();
				break;
			case 243:
				instance = new NorvoBex.HCDLCA.HCDLCAImp();
				break;
			case 245:
				instance = new CertificateBridge32.NetcaCertProvider();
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
				instance = new App.LegacyClientScripts.LegacyClientScriptProvider();
				break;
			case 251:
				instance = new CertificateBridge11.CaCertificateProvider3();
				break;
			case 252:
				instance = new CertificateClient2.CertificateClientImpl();
				break;
			case 253:
				instance = new CaCertificateProvider2.CertificateAuthorityProvider2();
				break;
			case 254:
				instance = new CertificateComBridge2.CertificateCaProvider();
				break;
			case 255:
				instance = new SignatureVerification.ServerSignVerifier();
				break;
			case 256:
				instance = new CertPlugin.CertificateAuthorityPlugin3();
				break;
			case 257:
				instance = new AlvorioCaCertProvider.CaCertificateProvider3();
				break;
			case 258:
				instance = new CertificateBridge8.CertificateProvider13();
				break;
			case 259:
				instance = new CaAdapters.JsCaProvider();
				break;
			case 260:
				instance = new CertificateAuthority.CertificateAuthorityProvider2();
				break;
			case 261:
				instance = new SafeEngineCertificates.SafeEngineCaProvider();
				break;
			case 262:
				instance = new CertificateAuthorityPlugin2.CertificateProvider13();
				break;
			case 263:
				instance = new CertificateAuthorityAdapter3.CertificateProvider13();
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
				instance = new CertificateService3.CertProvider3();
				break;
			case 266:
				instance = new CertificateBridge30.CaCertificateProvider3();
				break;
			case 267:
				instance = new App.CertificateBridge2.CertificateAdapter8();
				break;
			case 268:
				instance = new CertificateSigning4.JDunCertificateProvider();
				break;
			case 269:
				instance = new AlvorioCertificates.CertificateProvider13();
				break;
			case 270:
				instance = new CertificateBridge2.CertificateProvider13();
				break;
			case 271:
				instance = new ScriptClients.ScriptClientProvider();
				break;
			case 272:
				instance = new SnCPPmkm2lw97QyjNmO.StandardCaProvider();
				break;
			case 273:
				instance = new App.CertificateKit.CryptoKitCertProvider();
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
					instance = new CertificateFallback.FallbackCertificateProvider();
				}
				else
				{
					instance = new CertificateBridge29.CertificateProvider13();
				}
				break;
			case 277:
				instance = new CertificateAuthorityProvider.CaCertificateProvider3();
				break;
			case 278:
				instance = new DataVerification.ComDataVerifier();
				break;
			case 279:
				instance = new CertificateAccess.CertificateProvider13();
				break;
			case 280:
				instance = new CertificateProvider14.AxCryptoCertProvider();
				break;
			case 281:
				instance = new CertificateBridge14.CertificateProvider13();
				break;
			case 282:
				instance = new SignatureClient.CaCertificateProvider3();
				break;
			case 284:
				instance = new CertificateProvider2.CaCertProvider();
				break;
			case 285:
				instance = new Certificates.Encryption.CertificateEncryptHandler();
				break;
			case 286:
				instance = new CertificateBridge41.CertificateProvider13();
				break;
			case 287:
				instance = new CaVerification2.CaDataVerifier();
				break;
			case 288:
				instance = new CaClientBridge2.CaClientProvider();
				break;
			case 289:
				instance = new CertificateAuthority.Plugin.CertificateAuthorityProvider2();
				break;
			case 290:
				instance = new SccaVerification.SccaSignatureVerifier();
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
					instance = new CaProviders.AppSettingsCaProvider();
				}
				else
				{
					instance = new CertificateBridge33.CertificateProvider13();
				}
				break;
			case 296:
				instance = new CertificateBridge38.CertificateProvider13();
				break;
			case 297:
				instance = new CertificateChecks.CertificateChecker();
				break;
			case 298:
				instance = new CertificateBridge49.CertificateProvider13();
				break;
			case 299:
				instance = new CertificateProvider7.CaCertificateProvider3();
				break;
			case 300:
				instance = new CertificateBridge44.CertificateProvider13();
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
				instance = new CertificateClient12.CaSignatureClient();
				break;
			case 306:
				instance = new CertificateClient11.SignatureCertificateProvider();
				break;
			case 308:
				instance = new App.ClientScripts.ClientScriptProvider();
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
				instance = new ClientScripts.ClientScriptProvider();
				break;
			case 320:
				instance = new CertificateGateway.CaCertificateProvider3();
				break;
			case 321:
				instance = new App.CertSigning.CertSigningProvider();
				break;
			case 322:
				instance = new CertificateClient7.ComCertificateProvider();
				break;
			case 323:
				instance = new CertificateAuthentication.CertificateProvider13();
				break;
			case 324:
				instance = new App.Certificates2.ClientCertificateProvider();
				break;
			case 325:
				instance = new CertificateService2.CertificateProvider13();
				break;
			case 326:
				instance = new CertificateAuth.CertificateProvider13();
				break;
			case 329:
				instance = new App.Certificates.CertificateClient12();
				break;
			case 999:
				instance = new CertificateProvider8.CaCertificateProvider3();
				break;
			case 1000:
				instance = new CaCertificateAdapter.CaCertificateProvider3();
				break;
			case 1001:
				instance = new CaClient3.CaClientProvider();
				break;
			case 1002:
				instance = new CaCertificateProviders2.CertificateCaProvider();
				break;
			// Numbers without an explicit case are resolved by looking up the name of the matching
			// member of an enum. That name is then used to build a type name in this assembly.
			default:
				{
					// Enum.GetName returns null when no member has this value. In that case the
					// instance stays null and the method returns null.
					string typeName = Enum.GetName(Type.GetTypeFromHandle(MetadataResolution.MetadataHandleResolver.GetTypeHandle(33554828)), CAType);
					if (typeName != null)
					{
						System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
						Type type = null;
						// Under an HTTP context the first name pattern is tried first. If that
						// type is missing, or the code is not running in a web request, the second
						// pattern is used. Both patterns receive the enum name twice.
						if (System.Web.HttpContext.Current != null)
						{
							type = assembly.GetType(string.Format(StringTable.StringTable.GetString2(0), typeName, typeName));
						}
						if (type == null)
						{
							type = assembly.GetType(string.Format(StringTable.StringTable.GetString2(60), typeName, typeName));
						}
						if (type != null)
						{
							// Activator needs a public parameterless constructor. The direct cast
							// throws InvalidCastException if the resolved type is not a CABase,
							// unlike the "as" cast in CAInit(string).
							instance = (NorvoBex.CABase)Activator.CreateInstance(type);
						}
					}
				}
				break;
		}
		return instance;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void setExtInfo(Dictionary<string, string> extInfo)
	{
		// The caller's dictionary is kept by reference, so later changes the caller makes to it
		// are visible through getExtInfo.
		extInfoKey = extInfo;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public Dictionary<string, string> getExtInfo()
	{
		return extInfoKey;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static NorvoBex.CABase GetCAInstance(int CAType, Dictionary<string, string> extInfo)
	{
		NorvoBex.CABase base2 = null;
		// The key lookup is case-sensitive ("EPBS" exactly). The value is compared
		// case-insensitively against "true". Any other value, or a missing key, falls through to
		// the plain lookup.
		if (extInfo != null && extInfo.ContainsKey("EPBS"))
		{
			if (extInfo["EPBS"].ToString().ToLower() == "true")
			{
				// CATYPE_URLPROTOCOL is 999 unless a caller changes this public static field. The
				// requested type is handed to that driver through IWebCA instead of selecting a
				// driver itself.
				base2 = GetCAInstance(CATYPE_URLPROTOCOL);
				// If CATYPE_URLPROTOCOL is set to a number that maps to no driver, base2 is null
				// at this point.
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

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static void EpCAClose()
	{
		cABase.CAClose();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int EpCertInit(int CertType, string szSignCert, string szEncCert)
	{
		// Type 0 skips certificate initialisation and reports success (1), matching the type-0
		// shortcut in CAInit. Before any CAInit, currentCaType is -1, so the shortcut is not
		// taken.
		if (currentCaType == 0)
		{
			return 1;
		}
		return cABase.CertInit(CertType, szSignCert, szEncCert);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetCertValidDate()
	{
		return cABase.GetCertValidDate();
	}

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

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetDeviceNumber(string licence = "")
	{
		// Both null and empty licences use the licence-free device query.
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

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string EpSignData(string strData, short nDigest)
	{
		return cABase.SignData(strData, nDigest);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string EpDataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
	{
		return cABase.DataVerify(strOrgData, strCer, StrDs, nDigest, strAddress, intPort, intSerVerify);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string EpDataVerify(int CAType, string OrgData, string Cer, string Ds)
	{
		// This overload replaces the shared static driver as a side effect. Every later static
		// call, in any thread, uses the driver for this CAType until it is reassigned.
		cABase = GetCAInstance(CAType);
		// Verification goes through DataVerifyOnServer, not DataVerify. The address, port and
		// server-verify arguments of the other overload have no counterpart here.
		return cABase.DataVerifyOnServer(OrgData, Cer, Ds);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string SignFile(string strFileName, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode nDigest)
	{
		return cABase.SignFile(strFileName, nDigest);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string FileVerify(string strFileName, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
	{
		return cABase.FileVerify(strFileName, strCer, StrDs, nDigest, strAddress, intPort, intSerVerify);
	}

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

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFileExt(string strOrgFilePaths, int OrgFileCount, string strTBFilePath, string strZBDLCertPath, string strTBRCertsPath, string strZBBCertPath, int ZBBCertsCount, int intCryptType, int nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion)
	{
		return cABase.CreateLastTBFileExt(strOrgFilePaths, OrgFileCount, strTBFilePath, strZBDLCertPath, strTBRCertsPath, strZBBCertPath, ZBBCertsCount, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFile(string strOrgFilePath, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion
		, string strFileType)
	{
		return cABase.CreateLastTBFile(strOrgFilePath, strTBFilePath, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strFileType);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFileJSZX(string strOrgFilePath, string strTBFilePath, string strCertPath, string strZXCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion
		, string strFileType)
	{
		return cABase.CreateLastTBFileJSZX(strOrgFilePath, strTBFilePath, strCertPath, strZXCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strFileType);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFileZJS(string strOrgFilePath, string strTBFilePath, string strCertPath, string strZJSCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion
		, string strFileType)
	{
		return cABase.CreateLastTBFileZJS(strOrgFilePath, strTBFilePath, strCertPath, strZJSCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strFileType);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFileZJS(string strOrgFilePath, int OrgFileCountstring, string strTBFilePath, string strCertPath, string strZJSCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion
		, string strSoftVersion, string strFileType)
	{
		return cABase.CreateLastTBFileZJS(strOrgFilePath, OrgFileCountstring, strTBFilePath, strCertPath, strZJSCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strFileType);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFile(string strOrgFilePath, int OrgFileCountstring, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion
		, string strFileType)
	{
		return cABase.CreateLastTBFile(strOrgFilePath, OrgFileCountstring, strTBFilePath, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strFileType);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFileMore(string strOrgFilePath, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strFileType, string strPMName)
	{
		return cABase.CreateLastTBFileMore(strOrgFilePath, strTBFilePath, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strFileType, strPMName);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFile_NJSL(string strOrgFilePath, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strFileType, string strPMName)
	{
		return cABase.CreateLastTBFile_NJSL(strOrgFilePath, strTBFilePath, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strFileType, strPMName);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFile_SM2(string strOrgFilePath, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strFileType)
	{
		return cABase.CreateLastTBFile_SM2(strOrgFilePath, strTBFilePath, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strFileType);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFile_Old(string strOrgFilePath, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strFileType)
	{
		return cABase.CreateLastTBFile_Old(strOrgFilePath, strTBFilePath, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strFileType);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFile_SM2(string strOrgFilePath, int OrgFileCountstring, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strFileType)
	{
		return cABase.CreateLastTBFile_SM2(strOrgFilePath, OrgFileCountstring, strTBFilePath, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strFileType);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFile_3DES(string strOrgFilePath, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strFileType)
	{
		return cABase.CreateLastTBFile_3DES(strOrgFilePath, strTBFilePath, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strFileType);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFile_3DES(string strOrgFilePath, int OrgFileCountstring, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strFileType)
	{
		return cABase.CreateLastTBFile_3DES(strOrgFilePath, OrgFileCountstring, strTBFilePath, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strFileType);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFile_HB(string strOrgFilePath, string strTBFilePath, string strPwd, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strSoftVersionHash)
	{
		return cABase.CreateLastTBFile_HB(strOrgFilePath, strTBFilePath, strPwd, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strSoftVersionHash);
	}

	[Obsolete("不支持，代码将被删除")]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CreateLastTBFile_HB(string strOrgFilePath, int OrgFileCountstring, string strTBFilePath, string strPwd, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid, string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strSoftVersionHash)
	{
		return cABase.CreateLastTBFile_HB(strOrgFilePath, OrgFileCountstring, strTBFilePath, strPwd, strCertPath, intCryptType, nDigest, TBFileGuid, FileGLGuid, strBiaoDuanNo, strBiaoDuanName, strVersion, strSoftVersion, strSoftVersionHash);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static NorvoBex.TBFile.RtnMsg CreateTBFile(Dictionary<string, string> dicParam)
	{
		return cABase.CreateTBFile(dicParam);
	}

	[Obsolete("删除，此方法调用不合理")]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int EpCreateZBFile(string strOrgFilePath, string strZBFilePath, string ZBFileGuid, string UserIdentifier, string ZBRPublicKey, string ZBREncryptPublicKey, string ZBFileDigitalSignal, string ZBFileDigitalSignalHash, int IsHaveCAD, string BiaoDuanNo, string BiaoDuanName,
		string UnitName, string Version, string SoftName)
	{
		// The ZB, DY and BD package builders below do not use cABase. They always construct this
		// one fixed client class, whatever CA type was initialised, and they work without calling
		// CAInit first.
		App.ScriptBase2.CertificateAuthorityClient6 client = new App.ScriptBase2.CertificateAuthorityClient6();
		return client.CreateLastTBFileLegacy(strOrgFilePath, strZBFilePath, ZBFileGuid, UserIdentifier, ZBRPublicKey, ZBREncryptPublicKey, ZBFileDigitalSignal, ZBFileDigitalSignalHash, IsHaveCAD, BiaoDuanNo, BiaoDuanName, UnitName, Version, SoftName);
	}

	[Obsolete("删除，此方法调用不合理")]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int EpCreateZBFileMore(string strOrgFilePath, string strZBFilePath, string ZBFileGuid, string UserIdentifier, string ZBRPublicKey, string ZBREncryptPublicKey, string ZBFileDigitalSignal, string ZBFileDigitalSignalHash, int IsHaveCAD, string BiaoDuanNo, string BiaoDuanName,
		string UnitName, string Version, string SoftName, string SoftVersion, string SoftVersionHash)
	{
		App.ScriptBase2.CertificateAuthorityClient6 client = new App.ScriptBase2.CertificateAuthorityClient6();
		return client.ExportEncodedFile(strOrgFilePath, strZBFilePath, ZBFileGuid, UserIdentifier, ZBRPublicKey, ZBREncryptPublicKey, ZBFileDigitalSignal, ZBFileDigitalSignalHash, IsHaveCAD, BiaoDuanNo, BiaoDuanName, UnitName, Version, SoftName, SoftVersion, SoftVersionHash);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int EpCreateZBFileMore(string strOrgFilePath, string strZBFilePath, string ZBFileGuid, string UserIdentifier, string ZBRPublicKey, string ZBREncryptPublicKey, string ZBFileDigitalSignal, string ZBFileDigitalSignalHash, int IsHaveCAD, string BiaoDuanNo, string BiaoDuanName,
		string UnitName, string Version, string SoftName, string SoftVersion, string SoftVersionHash, string CAType, string PlatFormCode)
	{
		App.ScriptBase2.CertificateAuthorityClient6 client = new App.ScriptBase2.CertificateAuthorityClient6();
		return client.ExportEncodedFileWithSecondHash(strOrgFilePath, strZBFilePath, ZBFileGuid, UserIdentifier, ZBRPublicKey, ZBREncryptPublicKey, ZBFileDigitalSignal, ZBFileDigitalSignalHash, IsHaveCAD, BiaoDuanNo, BiaoDuanName, UnitName, Version, SoftName, SoftVersion, SoftVersionHash, CAType, PlatFormCode);
	}

	[Obsolete("删除，此方法调用不合理")]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int EpCreateZBFileExMore(string strOrgFilePath, string strZBFilePath, string ZBFileGuid, string UserIdentifier, string ZBRPublicKey, string ZBREncryptPublicKey, string ZBFileDigitalSignal, string ZBFileDigitalSignalHash, int IsHaveCAD, string BiaoDuanNo, string BiaoDuanName,
		string UnitName, string Version, string SoftName, string PMName, string SoftVersion, string SoftVersionHash)
	{
		App.ScriptBase2.CertificateAuthorityClient6 client = new App.ScriptBase2.CertificateAuthorityClient6();
		return client.PackFile(strOrgFilePath, strZBFilePath, ZBFileGuid, UserIdentifier, ZBRPublicKey, ZBREncryptPublicKey, ZBFileDigitalSignal, ZBFileDigitalSignalHash, IsHaveCAD, BiaoDuanNo, BiaoDuanName, UnitName, Version, SoftName, PMName, SoftVersion, SoftVersionHash);
	}

	[Obsolete("删除，此方法调用不合理")]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int EpCreateDYFileMore(string strOrgFilePath, string strDYFilePath, string DYGuid, string UserIdentifier, string ZBRPublicKey, string ZBREncryptPublicKey, string DYFileDigitalSignal, string DYFileDigitalSignalHash, int IsHaveCAD, string BiaoDuanNo, string BiaoDuanName,
		string UnitName, string Version, string SoftName, string SoftVersion, string SoftVersionHash)
	{
		App.ScriptBase2.CertificateAuthorityClient6 client = new App.ScriptBase2.CertificateAuthorityClient6();
		return client.PackFileWithSignature(strOrgFilePath, strDYFilePath, DYGuid, UserIdentifier, ZBRPublicKey, ZBREncryptPublicKey, DYFileDigitalSignal, DYFileDigitalSignalHash, IsHaveCAD, BiaoDuanNo, BiaoDuanName, UnitName, Version, SoftName, SoftVersion, SoftVersionHash);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int EpCreateDYFileMore(string strOrgFilePath, string strDYFilePath, string DYGuid, string UserIdentifier, string ZBRPublicKey, string ZBREncryptPublicKey, string DYFileDigitalSignal, string DYFileDigitalSignalHash, int IsHaveCAD, string BiaoDuanNo, string BiaoDuanName,
		string UnitName, string Version, string SoftName, string SoftVersion, string SoftVersionHash, string CAType, string PlatFormCode)
	{
		App.ScriptBase2.CertificateAuthorityClient6 client = new App.ScriptBase2.CertificateAuthorityClient6();
		return client.PackFileWithDoubleHash(strOrgFilePath, strDYFilePath, DYGuid, UserIdentifier, ZBRPublicKey, ZBREncryptPublicKey, DYFileDigitalSignal, DYFileDigitalSignalHash, IsHaveCAD, BiaoDuanNo, BiaoDuanName, UnitName, Version, SoftName, SoftVersion, SoftVersionHash, CAType, PlatFormCode);
	}

	[Obsolete("删除，此方法调用不合理")]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int EpCreateBDFile(string strOrgFilePath, string strBDFilePath, string BDGuid, string UserIdentifier, string ZBRPublicKey, string BDFileDigitalSignal, string BDFileDigitalSignalHash, string BiaoDuanNo, string BiaoDuanName, string UnitName, string Version, string SoftName)
	{
		App.ScriptBase2.CertificateAuthorityClient6 client = new App.ScriptBase2.CertificateAuthorityClient6();
		return client.WriteTimestampedFileRecord(strOrgFilePath, strBDFilePath, BDGuid, UserIdentifier, ZBRPublicKey, BDFileDigitalSignal, BDFileDigitalSignalHash, BiaoDuanNo, BiaoDuanName, UnitName, Version, SoftName);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int EpCreateBDFile(string strOrgFilePath, string strBDFilePath, string BDGuid, string UserIdentifier, string ZBRPublicKey, string BDFileDigitalSignal, string BDFileDigitalSignalHash, string BiaoDuanNo, string BiaoDuanName, string UnitName, string Version, string SoftName,
		string CAType, string PlatFormCode)
	{
		App.ScriptBase2.CertificateAuthorityClient6 client = new App.ScriptBase2.CertificateAuthorityClient6();
		return client.WriteTimestampedFileRecordWithSeal(strOrgFilePath, strBDFilePath, BDGuid, UserIdentifier, ZBRPublicKey, BDFileDigitalSignal, BDFileDigitalSignalHash, BiaoDuanNo, BiaoDuanName, UnitName, Version, SoftName, CAType, PlatFormCode);
	}

	[Obsolete("删除，此方法调用不合理")]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int EpCreateDYFile(string strOrgFilePath, string strDYFilePath, string DYGuid, string UserIdentifier, string ZBRPublicKey, string ZBREncryptPublicKey, string DYFileDigitalSignal, string DYFileDigitalSignalHash, int IsHaveCAD, string BiaoDuanNo, string BiaoDuanName,
		string UnitName, string Version, string SoftName)
	{
		App.ScriptBase2.CertificateAuthorityClient6 client = new App.ScriptBase2.CertificateAuthorityClient6();
		// The soft-version and soft-version-hash values are passed as empty strings. This matches
		// the 16-argument EpCreateDYFileMore with both of those left blank.
		return client.PackFileWithSignature(strOrgFilePath, strDYFilePath, DYGuid, UserIdentifier, ZBRPublicKey, ZBREncryptPublicKey, DYFileDigitalSignal, DYFileDigitalSignalHash, IsHaveCAD, BiaoDuanNo, BiaoDuanName, UnitName, Version, SoftName, "", "");
	}

	[Obsolete("请产品组删除,使用EpDecryptFile(string strEncFile, string strSourceFile, string strSK, AlvorioCAType.EpCreateTBFileAlgorithm Algorithm, int iTechOrEconFlag, int iTotalFileCount)方法")]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static bool EpDecryptFile(string strEncName, string strSourceFile, string strSK, string strVerify)
	{
		return cABase.DecryptFile(strEncName, strSourceFile, strSK, strVerify);
	}

	[Obsolete("请产品组删除,使用EpDecryptFile(string strEncFile, string strSourceFile, string strSK, AlvorioCAType.EpCreateTBFileAlgorithm Algorithm, int iTechOrEconFlag, int iTotalFileCount)方法")]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static bool EpDecryptFile(string strEncName, string strSourceFile, string strSK, string strVerify, int iTechOrEconFlag)
	{
		// The strVerify argument is not forwarded. An empty string is passed in its place, so
		// whatever the caller supplies has no effect.
		return cABase.DecryptFile(strEncName, strSourceFile, strSK, "", iTechOrEconFlag);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string EpDecryptFile(string strEncFile, string strSourceFile, string strSK, NorvoBex.AlvorioCAType.EpCreateTBFileAlgorithm Algorithm, int iTechOrEconFlag, int iTotalFileCount)
	{
		// Always decrypts as the original-file type with a final long argument of 0. The string
		// argument comes from the string table and is not taken from the caller.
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

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetMACAddr()
	{
		return cABase.GetMACAddr();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string EpGetHardDiskID()
	{
		// Read through ComFunction rather than the driver, so the result does not depend on which
		// CA type is active.
		return NorvoBex.ComFunction.GetHardDiskID();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string EpGetCPUID()
	{
		return cABase.GetCPUID();
	}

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

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetiWebOAMac(string mode)
	{
		return NorvoBex.ComFunction.GetiWebOAMac(mode);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetMac(string mode)
	{
		return NorvoBex.ComFunction.GetMac(mode);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetCurrentMachineKey2()
	{
		return cABase.GetCurrentMachineKey();
	}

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

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string DecryptEx(string MacCry, System.Text.StringBuilder strOut)
	{
		return cABase.DecryptEx(MacCry, strOut);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string HashFile(string strFileName)
	{
		// Always SHA-1, independent of the active driver and of any digest setting used for
		// signing.
		return NorvoBex.ComFunction.GetSHA1Hash(strFileName);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static bool IsPersionalKey()
	{
		return cABase.IsPersionalKey();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int Ep_CheckUserPin(string StrPwd)
	{
		return cABase.CheckUserPin(StrPwd);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string CheckKey()
	{
		// Only type 133 asks the driver to check the key. Every other type gets a fixed message
		// instead, so callers cannot tell a missing key from an unsupported type.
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

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetCurrentMachineKeyExt()
	{
		return cABase.GetCurrentMachineKeyExt();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string GetEpSealData(int AreaType, string lic)
	{
		return NorvoBex.ComFunction.GetEpSealData(AreaType, lic);
	}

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

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static string MakeNewSeal(string UserInfo, string SealInfo, string Lic)
	{
		return NorvoBex.ComFunction.MakeNewSeal(UserInfo, SealInfo, Lic);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	static AlvoRioCA()
	{
		currentCaType = -1;
		CATYPE_URLPROTOCOL = 999;
	}
}
