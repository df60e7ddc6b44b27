/*
 * Supplies one certificate-authority client variant to the CaCertificateProvider3 framework by
 * overriding its hooks with fixed content. That content is a type code, script and object markup
 * assembled line by line from StringTable entries, and constant answers for the remaining queries.
 * The inherited UseCustomLayOut flag is the only input that changes the output, and it chooses
 * between two script sequences. Nothing is stored between calls, and each builder method returns a
 * new StringBuilder.
 */
namespace App.ClientScripts3
{
    internal class ClientScriptLayout : CertificateClient4.CaCertificateProvider3
    {
        /// <summary>
        /// Fixed code for this variant; the legacy layout returns 111, so the two values keep the
        /// variants distinct.
        /// </summary>
        public override int CAType()
        {
            return 116;
        }
        /// <summary>
        /// Builds the client script from 23 table strings, each ended with a line break by
        /// AppendLine; the lines form one script, so their order is part of the result.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            var sbf = new System.Text.StringBuilder();
            // UseCustomLayOut is inherited. Both branches append 23 entries and share the first
            // seven, the sixteenth and the last six, so only the entries in between differ between
            // the custom and default layouts.
            if (UseCustomLayOut)
            {
                sbf.AppendLine(StringTable.StringTable.GetString2(195938));
                sbf.AppendLine(StringTable.StringTable.GetString2(196114));
                sbf.AppendLine(StringTable.StringTable.GetString2(196562));
                sbf.AppendLine(StringTable.StringTable.GetString2(197216));
                sbf.AppendLine(StringTable.StringTable.GetString2(197914));
                sbf.AppendLine(StringTable.StringTable.GetString2(198626));
                sbf.AppendLine(StringTable.StringTable.GetString2(199042));
                // The custom layout's own strings start here; a change to a shared entry has to be
                // made in both branches.
                sbf.AppendLine(StringTable.StringTable.GetString2(1142884));
                sbf.AppendLine(StringTable.StringTable.GetString2(1143262));
                sbf.AppendLine(StringTable.StringTable.GetString2(1143638));
                sbf.AppendLine(StringTable.StringTable.GetString2(1143916));
                sbf.AppendLine(StringTable.StringTable.GetString2(1144192));
                sbf.AppendLine(StringTable.StringTable.GetString2(1144588));
                sbf.AppendLine(StringTable.StringTable.GetString2(707220));
                sbf.AppendLine(StringTable.StringTable.GetString2(1144826));
                sbf.AppendLine(StringTable.StringTable.GetString2(707750));
                sbf.AppendLine(StringTable.StringTable.GetString2(1145458));
                sbf.AppendLine(StringTable.StringTable.GetString2(203464));
                sbf.AppendLine(StringTable.StringTable.GetString2(203866));
                sbf.AppendLine(StringTable.StringTable.GetString2(204302));
                sbf.AppendLine(StringTable.StringTable.GetString2(204862));
                sbf.AppendLine(StringTable.StringTable.GetString2(1145768));
                sbf.AppendLine(StringTable.StringTable.GetString2(102530));
            }
            else
            {
                // This default branch has the same length and the same shared entries as the
                // custom branch above.
                sbf.AppendLine(StringTable.StringTable.GetString2(195938));
                sbf.AppendLine(StringTable.StringTable.GetString2(196114));
                sbf.AppendLine(StringTable.StringTable.GetString2(196562));
                sbf.AppendLine(StringTable.StringTable.GetString2(197216));
                sbf.AppendLine(StringTable.StringTable.GetString2(197914));
                sbf.AppendLine(StringTable.StringTable.GetString2(198626));
                sbf.AppendLine(StringTable.StringTable.GetString2(199042));
                sbf.AppendLine(StringTable.StringTable.GetString2(199270));
                sbf.AppendLine(StringTable.StringTable.GetString2(199726));
                sbf.AppendLine(StringTable.StringTable.GetString2(200182));
                sbf.AppendLine(StringTable.StringTable.GetString2(200554));
                sbf.AppendLine(StringTable.StringTable.GetString2(200924));
                sbf.AppendLine(StringTable.StringTable.GetString2(201414));
                sbf.AppendLine(StringTable.StringTable.GetString2(664358));
                sbf.AppendLine(StringTable.StringTable.GetString2(202042));
                sbf.AppendLine(StringTable.StringTable.GetString2(707750));
                sbf.AppendLine(StringTable.StringTable.GetString2(203008));
                sbf.AppendLine(StringTable.StringTable.GetString2(203464));
                sbf.AppendLine(StringTable.StringTable.GetString2(203866));
                sbf.AppendLine(StringTable.StringTable.GetString2(204302));
                sbf.AppendLine(StringTable.StringTable.GetString2(204862));
                sbf.AppendLine(StringTable.StringTable.GetString2(1145768));
                sbf.AppendLine(StringTable.StringTable.GetString2(102530));
            }
            return sbf;
        }
        /// <summary>
        /// Object markup is two table strings appended in this order, each ending in a line break.
        /// </summary>
        public override System.Text.StringBuilder EpClientObj()
        {
            var sbf = new System.Text.StringBuilder();
            sbf.AppendLine(StringTable.StringTable.GetString2(206034));
            sbf.AppendLine(StringTable.StringTable.GetString2(104264));
            return sbf;
        }
        /// <summary>
        /// Returns a new, empty builder, so this variant adds no script through this hook.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            var sbfEx = new System.Text.StringBuilder();
            return sbfEx;
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// The certificate type label is read from the string table rather than kept as a literal.
        /// </summary>
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        /// <summary>
        /// Returns 2 for every input, null included; userPin is never read, so no pin is checked
        /// here.
        /// </summary>
        public override int CheckUserPin(string userPin)
        {
            return 2;
        }
    }
}
