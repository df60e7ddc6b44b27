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
        /// Filled once by the constructor with two identifiers from the string table and never
        /// reassigned, so every call to GetProgID returns the same array instance.
        /// </summary>
        private string[] _progId;

        /// <summary>
        /// Fixed type code for this client. It never changes at runtime.
        /// </summary>
        public override int CAType()
        {
            return 43;
        }

        public override string[] GetProgID()
        {
            return _progId;
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder str = new StringBuilder();

            // Both branches emit sixteen lines in a fixed order that the page script depends on.
            // The first entry and the last six are shared, so only the middle block differs by
            // layout.
            if (UseCustomLayOut)
            {
                str.AppendLine(StringTable.StringTable.GetString2(199042));
                str.AppendLine(StringTable.StringTable.GetString2(265790));
                str.AppendLine(StringTable.StringTable.GetString2(411208));
                str.AppendLine(StringTable.StringTable.GetString2(412348));
                str.AppendLine(StringTable.StringTable.GetString2(267114));
                str.AppendLine(StringTable.StringTable.GetString2(160936));
                str.AppendLine(StringTable.StringTable.GetString2(267466));
                str.AppendLine(StringTable.StringTable.GetString2(161800));
                str.AppendLine(StringTable.StringTable.GetString2(268104));
                str.AppendLine(StringTable.StringTable.GetString2(268686));
                str.AppendLine(StringTable.StringTable.GetString2(268986));
                str.AppendLine(StringTable.StringTable.GetString2(269392));
                str.AppendLine(StringTable.StringTable.GetString2(269676));
                str.AppendLine(StringTable.StringTable.GetString2(269996));
                str.AppendLine(StringTable.StringTable.GetString2(412698));
                str.AppendLine(StringTable.StringTable.GetString2(102530));
            }
            else
            {
                str.AppendLine(StringTable.StringTable.GetString2(199042));
                str.AppendLine(StringTable.StringTable.GetString2(271666));
                str.AppendLine(StringTable.StringTable.GetString2(412978));
                str.AppendLine(StringTable.StringTable.GetString2(414256));
                str.AppendLine(StringTable.StringTable.GetString2(273186));
                str.AppendLine(StringTable.StringTable.GetString2(414698));
                str.AppendLine(StringTable.StringTable.GetString2(273630));
                str.AppendLine(StringTable.StringTable.GetString2(415054));
                str.AppendLine(StringTable.StringTable.GetString2(274422));
                str.AppendLine(StringTable.StringTable.GetString2(274794));
                str.AppendLine(StringTable.StringTable.GetString2(268986));
                str.AppendLine(StringTable.StringTable.GetString2(269392));
                str.AppendLine(StringTable.StringTable.GetString2(269676));
                str.AppendLine(StringTable.StringTable.GetString2(269996));
                str.AppendLine(StringTable.StringTable.GetString2(412698));
                str.AppendLine(StringTable.StringTable.GetString2(102530));
            }
            
            return str;
        }
        /// <summary>
        /// Six fixed lines that declare the client object on the page. This output does not depend
        /// on UseCustomLayOut.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder str = new StringBuilder();
            str.AppendLine(StringTable.StringTable.GetString2(275236));
            str.AppendLine(StringTable.StringTable.GetString2(275464));
            str.AppendLine(StringTable.StringTable.GetString2(275688));
            str.AppendLine(StringTable.StringTable.GetString2(275910));
            str.AppendLine(StringTable.StringTable.GetString2(104264));
            str.AppendLine(StringTable.StringTable.GetString2(104472));

            return str;
        }
        /// <summary>
        /// Deliberately returns an empty builder rather than null, so callers can append to it or
        /// render it without a null check.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder str = new StringBuilder();
            return str;
        }

        /// <summary>
        /// The certificate argument is ignored. Every call returns 2 without touching the plugin,
        /// so callers never get a pass or fail that depends on the actual PIN.
        /// </summary>
        public override int CheckUserPin(string pCertificate)
        {
            return 2;
        }
        public LegacySignerPlugin()
        {
            this._progId = new string[] { StringTable.StringTable.GetString2(209538), StringTable.StringTable.GetString2(415376) };
        }
    }
}
