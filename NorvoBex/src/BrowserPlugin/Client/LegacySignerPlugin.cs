/*
 * A certificate-authority client plugin that supplies a fixed type code, two ProgIDs, and
 * browser-side script and object markup. The markup is built by appending string-table entries one
 * line at a time. The constructor fills the ProgID array, and GetProgID returns that same array.
 * EpClientJS picks one of two sixteen-line sequences using the UseCustomLayOut flag, while
 * EpClientObj always emits the same six lines. EpClientJS4JS and CheckUserPin return fixed results
 * whatever their input.
 */
using System;
using System.Text;
using System.Web;

namespace BrowserPlugin.Client
{
    /// <summary>
    /// 作废，具体咨询CA组
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class LegacySignerPlugin : App.ScriptBase2.CertificateAuthorityClient6
    {
        /// <summary>
        /// Assigned only in the constructor. GetProgID hands out this array itself rather than a
        /// copy, so a caller that writes into it changes what later calls return.
        /// </summary>
        private string[] _progId;

        /// <summary>
        /// A constant, the same for every instance, with no dependence on state.
        /// </summary>
        public override int CAType()
        {
            return 43;
        }

        public override string[] GetProgID()
        {
            return _progId;
        }

        /// <summary>
        /// Each call builds a new StringBuilder, so callers may append to the result without
        /// affecting later calls.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();

            // Both branches append sixteen entries. They share the first entry and the final six,
            // and differ only in the nine entries between.
            if (UseCustomLayOut)
            {
                js.AppendLine(StringTable.StringTable.GetString2(199042));
                js.AppendLine(StringTable.StringTable.GetString2(265790));
                js.AppendLine(StringTable.StringTable.GetString2(411208));
                js.AppendLine(StringTable.StringTable.GetString2(412348));
                js.AppendLine(StringTable.StringTable.GetString2(267114));
                js.AppendLine(StringTable.StringTable.GetString2(160936));
                js.AppendLine(StringTable.StringTable.GetString2(267466));
                js.AppendLine(StringTable.StringTable.GetString2(161800));
                js.AppendLine(StringTable.StringTable.GetString2(268104));
                js.AppendLine(StringTable.StringTable.GetString2(268686));
                js.AppendLine(StringTable.StringTable.GetString2(268986));
                js.AppendLine(StringTable.StringTable.GetString2(269392));
                js.AppendLine(StringTable.StringTable.GetString2(269676));
                js.AppendLine(StringTable.StringTable.GetString2(269996));
                js.AppendLine(StringTable.StringTable.GetString2(412698));
                js.AppendLine(StringTable.StringTable.GetString2(102530));
            }
            else
            {
                js.AppendLine(StringTable.StringTable.GetString2(199042));
                js.AppendLine(StringTable.StringTable.GetString2(271666));
                js.AppendLine(StringTable.StringTable.GetString2(412978));
                js.AppendLine(StringTable.StringTable.GetString2(414256));
                js.AppendLine(StringTable.StringTable.GetString2(273186));
                js.AppendLine(StringTable.StringTable.GetString2(414698));
                js.AppendLine(StringTable.StringTable.GetString2(273630));
                js.AppendLine(StringTable.StringTable.GetString2(415054));
                js.AppendLine(StringTable.StringTable.GetString2(274422));
                js.AppendLine(StringTable.StringTable.GetString2(274794));
                js.AppendLine(StringTable.StringTable.GetString2(268986));
                js.AppendLine(StringTable.StringTable.GetString2(269392));
                js.AppendLine(StringTable.StringTable.GetString2(269676));
                js.AppendLine(StringTable.StringTable.GetString2(269996));
                js.AppendLine(StringTable.StringTable.GetString2(412698));
                js.AppendLine(StringTable.StringTable.GetString2(102530));
            }
            
            return js;
        }
        /// <summary>
        /// Every call returns a fresh builder holding the same six entries in a fixed order, with
        /// no branching on any flag.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            html.AppendLine(StringTable.StringTable.GetString2(275236));
            html.AppendLine(StringTable.StringTable.GetString2(275464));
            html.AppendLine(StringTable.StringTable.GetString2(275688));
            html.AppendLine(StringTable.StringTable.GetString2(275910));
            html.AppendLine(StringTable.StringTable.GetString2(104264));
            html.AppendLine(StringTable.StringTable.GetString2(104472));

            return html;
        }
        /// <summary>
        /// Returns an empty but non-null builder, so ToString on the result yields an empty string.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder js = new StringBuilder();
            return js;
        }

        /// <summary>
        /// The pCertificate argument is never read, so any value, including null, gives 2.
        /// </summary>
        public override int CheckUserPin(string pCertificate)
        {
            return 2;
        }
        /// <summary>
        /// The two entries are stored in a fixed order, and GetProgID returns them in that order.
        /// </summary>
        public LegacySignerPlugin()
        {
            this._progId = new string[] { StringTable.StringTable.GetString2(209538), StringTable.StringTable.GetString2(415376) };
        }
    }
}
