namespace MessageObject.Const
{
    /// <summary>
    /// The maker's message bank of the client checks (CheckBase.cs), missing from the parts. Each
    /// call names a message as "bank.key.text", with the text written in the code after the key,
    /// mostly in quote marks ("b.f.“OSArchitecture”", "b.c.是"); setMsgValue gives that text.
    /// </summary>
    public class MsgWFBank
    {
        /// <summary>Bank "b": the messages of the client checks.</summary>
        public static readonly MsgWFBank b_客户端检测 = new MsgWFBank();

        /// <summary>
        /// The text after "bank.key.", with the quote marks around it (“ ” ") taken off.
        /// </summary>
        public string setMsgValue(string msg)
        {
            string[] parts = msg.Split(new char[] { '.' }, 3);
            string text = parts.Length == 3 ? parts[2] : msg;
            return text.Trim('“', '”', '"');
        }
    }
}
