using System.Configuration;

namespace MessageObject.Const
{
    /// <summary>
    /// The maker's message bank of the client checks (CheckBase.cs), missing from the parts. Each
    /// call names a message as "bank.key.text", with the text written in the code after the key,
    /// mostly in quote marks ("b.f.“OSArchitecture”", "b.c.是"). A message may be set in the
    /// program's appSettings under "MsgWFBank.bank.key" (e.g. "MsgWFBank.b.br", the NTP server
    /// of the clock check); otherwise the text in the code stands.
    /// </summary>
    public class MsgWFBank
    {
        /// <summary>Bank "b": the messages of the client checks.</summary>
        public static readonly MsgWFBank b_客户端检测 = new MsgWFBank();

        /// <summary>
        /// The message's setting if there is one, else the text after "bank.key." with the quote
        /// marks around it (“ ” ") taken off.
        /// </summary>
        public string setMsgValue(string msg)
        {
            string[] parts = msg.Split(new char[] { '.' }, 3);
            if (parts.Length < 3)
            {
                return msg;
            }
            string setting = ConfigurationManager.AppSettings["MsgWFBank." + parts[0] + "." + parts[1]];
            if (setting != null)
            {
                return setting;
            }
            return parts[2].Trim('“', '”', '"');
        }
    }
}
