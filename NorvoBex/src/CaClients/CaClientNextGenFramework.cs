/*
 * Supplies one client variant for the HNHTCAImp base: a fixed type code, no URL protocol support,
 * and three text fragments that the base can request. Each fragment builder branches on
 * IsIEBrowser from the base. The IE path emits a fixed list of lines plus an object fragment.
 * Other browsers get lines built from AppSettings values and the request's application path. Every
 * lookup through KKE4GYhvsBR uses a numeric key, and construction runs a startup hook first.
 */
using System.Text;
using static FMVNEGBkc83DYp4IZPQ.yba0MDBv0jGaGI7vST7;

namespace CaClients
{
    internal class CaClientNextGenFramework : NorvoBex.HNHTCA.HNHTCAImp
    {
        public override int CAType()
        {
            return 287;
        }

        public override bool URLProtocolSupport
        {
            get
            {
                // Returns false on every call, with no dependence on browser or configuration.
                return false;
            }
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder str = new StringBuilder();
            // The two branches produce separate content, so any line that has to appear for both
            // browser kinds must be added in both places.
            if (IsIEBrowser)
            {
                str.AppendLine(KKE4GYhvsBR(3427888));
                str.AppendLine(KKE4GYhvsBR(3428014));
                str.AppendLine(KKE4GYhvsBR(3428838));
                str.AppendLine(KKE4GYhvsBR(3429114));
                str.AppendLine(KKE4GYhvsBR(3429344));
                str.AppendLine(KKE4GYhvsBR(3429610));
                str.AppendLine(KKE4GYhvsBR(3429884));
                str.AppendLine(KKE4GYhvsBR(3430242));
                str.AppendLine(KKE4GYhvsBR(3430606));
                str.AppendLine(KKE4GYhvsBR(3430916));
                str.AppendLine(KKE4GYhvsBR(3431240));
                // Key 319100 is also used in the non-IE branch, so both outputs contain this same
                // line.
                str.AppendLine(KKE4GYhvsBR(319100));
                str.AppendLine(KKE4GYhvsBR(3431638));
                str.AppendLine(KKE4GYhvsBR(3432224));
                str.AppendLine(KKE4GYhvsBR(3432810));
                str.AppendLine(KKE4GYhvsBR(3433048));
                str.AppendLine(KKE4GYhvsBR(3433532));
                str.AppendLine(KKE4GYhvsBR(3433974));
                str.AppendLine(KKE4GYhvsBR(3434416));
                str.AppendLine(KKE4GYhvsBR(3434820));
                str.AppendLine(KKE4GYhvsBR(3435108));
                str.AppendLine(KKE4GYhvsBR(3435566));
            }
            else
            {
                // AppSettings gives null for a missing key, and IsNullOrEmpty treats that the same
                // as a blank value, so either case falls back to the fixed default below.
                string v1scriptsrc = System.Configuration.ConfigurationManager.AppSettings[KKE4GYhvsBR(2727812)];
                if (string.IsNullOrEmpty(v1scriptsrc))
                {
                    v1scriptsrc = KKE4GYhvsBR(2727836);
                }
                string v2scriptsrc = System.Configuration.ConfigurationManager.AppSettings[KKE4GYhvsBR(2727872)];
                if (string.IsNullOrEmpty(v2scriptsrc))
                {
                    v2scriptsrc = KKE4GYhvsBR(2727898);
                }
                string v1WebsocketServer = System.Configuration.ConfigurationManager.AppSettings[KKE4GYhvsBR(3435888)];
                string v2WebsocketServer = System.Configuration.ConfigurationManager.AppSettings[KKE4GYhvsBR(3435932)];
                // The first setting is inserted once and the second twice, between four fixed
                // pieces. For example, with settings "a" and "b" the line is piece1 + "a" + piece2
                // + "b" + piece3 + "b" + piece4.
                str.AppendLine(KKE4GYhvsBR(2741890) + v1scriptsrc +
KKE4GYhvsBR(2741954) + v2scriptsrc +
KKE4GYhvsBR(2742000) + v2scriptsrc + KKE4GYhvsBR(2987596));
                str.AppendLine(KKE4GYhvsBR(3435970));

                str.AppendLine(KKE4GYhvsBR(2744468));
                str.AppendLine(KKE4GYhvsBR(2744920));
                str.AppendLine(KKE4GYhvsBR(2745350));
                str.AppendLine(KKE4GYhvsBR(2990112));
                str.AppendLine(KKE4GYhvsBR(2745982));
                str.AppendLine(KKE4GYhvsBR(2746296));
                str.AppendLine(KKE4GYhvsBR(3436004));
                str.AppendLine(KKE4GYhvsBR(3436062));
                str.AppendLine(KKE4GYhvsBR(3436122));
                str.AppendLine(KKE4GYhvsBR(3436378));
                str.AppendLine(KKE4GYhvsBR(3436596));
                str.AppendLine(KKE4GYhvsBR(3437070));
                str.AppendLine(KKE4GYhvsBR(3437544));
                str.AppendLine(KKE4GYhvsBR(3437972));
                str.AppendLine(KKE4GYhvsBR(3438402));
                str.AppendLine(KKE4GYhvsBR(319100));
                str.AppendLine(KKE4GYhvsBR(3439160));
                str.AppendLine(KKE4GYhvsBR(3439518));
                str.AppendLine(KKE4GYhvsBR(3439902));
                str.AppendLine(KKE4GYhvsBR(3440430));
                str.AppendLine(KKE4GYhvsBR(3440968));
                str.AppendLine(KKE4GYhvsBR(3441376));
                str.AppendLine(KKE4GYhvsBR(3441768));
                str.AppendLine(KKE4GYhvsBR(3442134));

                str.AppendLine(KKE4GYhvsBR(3442454));
            }
            return str;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder str = new StringBuilder();
            // For non-IE browsers this returns an empty builder, so callers still get a non-null
            // result.
            if (IsIEBrowser)
            {
                str.AppendLine(KKE4GYhvsBR(3442776));
            }
            return str;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder str = new StringBuilder();
            // This is the reverse of EpClientObj: IE requests get an empty builder here.
            if (!IsIEBrowser)
            {
                // This needs a live web request, because HttpContext.Current is null outside one
                // and this line would throw. ApplicationPath is "/" for a root application, or
                // "/name" for a virtual directory.
                string appPath = System.Web.HttpContext.Current.Request.ApplicationPath;
                str.AppendLine(KKE4GYhvsBR(306706) + appPath + KKE4GYhvsBR(3442988));
            }
            return str;
        }

        public CaClientNextGenFramework()
        {
            // The hook runs on every construction, before the base can call any override on this
            // instance.
            StartupHooks.ClientFrameworkStartupHook.Initialize();
        }
    }
}
