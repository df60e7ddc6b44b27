namespace PinDialogs
{
    /// <summary>
    /// The PIN prompt most drivers show. Each driver reads the entered PIN under the getter name its
    /// own vendor's form had; every getter answers the PIN the user confirmed ("" if cancelled).
    /// </summary>
    public class PinDialog : PinPrompt
    {
        public string GetPin() => EnteredPin;
        public string getPin() => EnteredPin;
        public string GetPass() => EnteredPin;
        public string GetPassword() => EnteredPin;
        public string GetPwd() => EnteredPin;
        public string GetUserPin() => EnteredPin;
        public string GetOperatePin() => EnteredPin;
        public string GetYBHPIN() => EnteredPin;
        public string InputUserKey() => EnteredPin;
        public string getStr() => EnteredPin;
        public string getV() => EnteredPin;
        public string strPIN1() => EnteredPin;
        public string HZ0p9ZE62TE() => EnteredPin;
    }
}
