/*
 * Supplies the client-side script text for provider type 308 by overriding three builders from
 * CertificateCaProvider. Each builder fills a new StringBuilder line by line from
 * StringTable.GetString2 lookups. Values that depend on the request or on configuration are
 * spliced in between fixed fragments. EpClientJS adds a configured address and two type numbers,
 * EpClientJS4JS puts the application path into each of its six lines, and EpClientObj adds
 * nothing. The builders share no state, so they can be called in any order, but EpClientJS4JS must
 * run during a live HTTP request.
 */
using System.Text;
using System.Configuration;
using System.Web;

namespace App.ClientScripts
{
    class ClientScriptProvider : App.ScriptBase.CertificateCaProvider
    {
        /// <summary>
        /// Fixed identifier for this provider. EpClientJS writes it into the script next to the
        /// base class's value, so changing it changes the emitted text.
        /// </summary>
        public override int CAType()
        {
            return 308;
        }

        /// <summary>
        /// Builds the script from fixed fragments in a set order, with three computed values placed
        /// among them: the configured address and the two type numbers.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            // AppSettings yields null for an absent key, and the check below also catches an empty
            // value, so in either case the table default is used.
            string URL6 = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1605786)];
            if (string.IsNullOrEmpty(URL6))
            {
                URL6 = StringTable.StringTable.GetString2(1605814);
            }
            StringBuilder script = new StringBuilder();
            script.AppendLine(StringTable.StringTable.GetString2(1609190));
            script.AppendLine(StringTable.StringTable.GetString2(1609474));
            script.AppendLine(StringTable.StringTable.GetString2(1614376));
            script.AppendLine(StringTable.StringTable.GetString2(1614826));
            script.AppendLine(StringTable.StringTable.GetString2(1615668));
            script.AppendLine(StringTable.StringTable.GetString2(1616514));
            // Creates a separate base-class instance so that the base's CAType is written next to
            // this override's 308. Calling CAType() on this object in both places would write 308
            // twice.
            script.AppendLine(StringTable.StringTable.GetString2(1618276) + new App.ScriptBase.CertificateCaProvider().CAType().ToString() + StringTable.StringTable.GetString2(1618364) + CAType().ToString() + StringTable.StringTable.GetString2(1618510));
            script.AppendLine(StringTable.StringTable.GetString2(1618762));
            script.AppendLine(StringTable.StringTable.GetString2(1619342));
            script.AppendLine(StringTable.StringTable.GetString2(1620956));
            script.AppendLine(StringTable.StringTable.GetString2(1622042));
            script.AppendLine(StringTable.StringTable.GetString2(1623446));
            script.AppendLine(StringTable.StringTable.GetString2(1624884));
            script.AppendLine(StringTable.StringTable.GetString2(1626390));
            script.AppendLine(StringTable.StringTable.GetString2(1627932));
            script.AppendLine(StringTable.StringTable.GetString2(1629444));
            script.AppendLine(StringTable.StringTable.GetString2(1629858));
            script.AppendLine(StringTable.StringTable.GetString2(1630264));
            script.AppendLine(StringTable.StringTable.GetString2(1630550));
            script.AppendLine(StringTable.StringTable.GetString2(1631082));
            script.AppendLine(StringTable.StringTable.GetString2(1631712));
            script.AppendLine(StringTable.StringTable.GetString2(1632084));
            script.AppendLine(StringTable.StringTable.GetString2(1632454));
            script.AppendLine(StringTable.StringTable.GetString2(1633000));
            // This is the only configuration-dependent line. URL6 sits between two fixed
            // fragments, whichever source it came from above.
            script.AppendLine(StringTable.StringTable.GetString2(1633542) + URL6 + StringTable.StringTable.GetString2(1633964));
            script.AppendLine(StringTable.StringTable.GetString2(1635576));
            script.AppendLine(StringTable.StringTable.GetString2(1636048));
            script.AppendLine(StringTable.StringTable.GetString2(1636468));
            script.AppendLine(StringTable.StringTable.GetString2(1636814));
            script.AppendLine(StringTable.StringTable.GetString2(1637204));
            script.AppendLine(StringTable.StringTable.GetString2(1637656));
            script.AppendLine(StringTable.StringTable.GetString2(1638056));
            script.AppendLine(StringTable.StringTable.GetString2(1644536));
            script.AppendLine(StringTable.StringTable.GetString2(1645030));
            script.AppendLine(StringTable.StringTable.GetString2(1645384));
            script.AppendLine(StringTable.StringTable.GetString2(1645762));
            script.AppendLine(StringTable.StringTable.GetString2(1646128));
            script.AppendLine(StringTable.StringTable.GetString2(1646698));
            script.AppendLine(StringTable.StringTable.GetString2(1647310));
            // Each call returns a fresh builder, so a caller appending to it does not affect later
            // calls.
            return script;
        }

        /// <summary>
        /// Returns a new empty builder, so this provider contributes no lines here and callers see
        /// Length 0.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            return script;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder script = new StringBuilder();
            // HttpContext.Current is null outside a request, so this line throws there. APP is the
            // virtual application path followed by one fixed fragment, and it is computed once for
            // all six lines.
            string APP = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912);
            // All six lines share the same leading fragment and APP and differ only in their
            // trailing fragment, so moving the application changes every line together.
            script.AppendLine(StringTable.StringTable.GetString2(188918) + APP + StringTable.StringTable.GetString2(1647892));
            script.AppendLine(StringTable.StringTable.GetString2(188918) + APP + StringTable.StringTable.GetString2(1647956));
            script.AppendLine(StringTable.StringTable.GetString2(188918) + APP + StringTable.StringTable.GetString2(1648028));
            script.AppendLine(StringTable.StringTable.GetString2(188918) + APP + StringTable.StringTable.GetString2(1648106));
            script.AppendLine(StringTable.StringTable.GetString2(188918) + APP + StringTable.StringTable.GetString2(1648164));
            script.AppendLine(StringTable.StringTable.GetString2(188918) + APP + StringTable.StringTable.GetString2(1648230));
            return script;
        }
    }
}
