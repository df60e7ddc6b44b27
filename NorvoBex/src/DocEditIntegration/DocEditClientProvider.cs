/*
 * Supplies one certificate-authority client variant to its base class: a fixed type code, script
 * and markup fragments built line by line from string-table entries, an empty name, an empty
 * secondary script, and a PIN check. The PIN check hosts the AxDocEdit ActiveX control on a new
 * form and asks it to verify the PIN. If the first check returns 2, it tries once more with
 * different arguments.
 */
using System;
using System.Text;

namespace DocEditIntegration
{
    internal class DocEditClientProvider: App.ScriptBase2.CertificateAuthorityClient6
    {
        public override int CAType()
        {
            return 241;
        }

        /// <summary>
        /// Each table entry becomes one line, so the order of these calls is the line order of the
        /// emitted script.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();
            js.AppendLine(StringTable.StringTable.GetString2(199042));
            js.AppendLine(StringTable.StringTable.GetString2(271666));
            js.AppendLine(StringTable.StringTable.GetString2(278404));
            js.AppendLine(StringTable.StringTable.GetString2(272748));
            js.AppendLine(StringTable.StringTable.GetString2(273186));
            js.AppendLine(StringTable.StringTable.GetString2(262946));
            js.AppendLine(StringTable.StringTable.GetString2(273630));
            js.AppendLine(StringTable.StringTable.GetString2(274082));
            js.AppendLine(StringTable.StringTable.GetString2(274422));
            js.AppendLine(StringTable.StringTable.GetString2(268398));
            js.AppendLine(StringTable.StringTable.GetString2(274794));
            js.AppendLine(StringTable.StringTable.GetString2(268986));
            js.AppendLine(StringTable.StringTable.GetString2(269392));
            js.AppendLine(StringTable.StringTable.GetString2(269676));
            js.AppendLine(StringTable.StringTable.GetString2(269996));
            js.AppendLine(StringTable.StringTable.GetString2(3448728));
            return js;
        }

        /// <summary>
        /// Built the same way as the script: one markup line per entry, in call order.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            html.AppendLine(StringTable.StringTable.GetString2(275236));
            html.AppendLine(StringTable.StringTable.GetString2(275464));
            html.AppendLine(StringTable.StringTable.GetString2(275688));
            html.AppendLine(StringTable.StringTable.GetString2(275910));
            html.AppendLine(StringTable.StringTable.GetString2(265148));
	        return html;
        }

        /// <summary>
        /// This variant supplies no name, so the empty string is returned as is.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }


        /// <summary>
        /// A new empty builder, so callers get no secondary script from this variant.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        /// <summary>
        /// The control's result is returned unchanged. Because a thrown exception also yields 2, a
        /// caller cannot tell an exception from a second check that returned 2.
        /// </summary>
        public override int CheckUserPin(string pwd)
        {
            try
	        {
    	        AxIWEBOALib.AxDocEdit docEditX = new AxIWEBOALib.AxDocEdit();
                // The form only serves as the container that the control is added to between
                // BeginInit and EndInit, before any method is called on it.
                System.Windows.Forms.Form x = new System.Windows.Forms.Form();
                // 开始初始化
                ((System.ComponentModel.ISupportInitialize)(docEditX)).BeginInit();
                // 把ActiveX加入Form
                x.Controls.Add(docEditX);
                // 在初始化函数执行之后开始初始化
                ((System.ComponentModel.ISupportInitialize)(docEditX)).EndInit();
	    		int ret = docEditX.CheckUserPin(34, pwd, StringTable.StringTable.GetString2(265358));
                // Only a result of 2 leads to the second attempt. Any other first result is
                // returned directly.
                if (ret == 2)
                {
                    ret = docEditX.CheckUserPin(19, pwd, StringTable.StringTable.GetString2(884852));
                }
        		return ret;
	        }
	        catch (Exception e)
	        {
        	    // The log text is the exception message, a newline, then the stack trace.
        	    ShowLog(StringTable.StringTable.GetString2(884916) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(210956) + e.StackTrace);
        	    return 2;
	        }
        }

    }
}
