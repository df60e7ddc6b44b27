namespace PinDialogs
{
    /// <summary>The PIN prompt of the NetONEX-style drivers; every getter answers the confirmed PIN.</summary>
    public class PinEntryDialog : PinPrompt
    {
        public string GetPin() => EnteredPin;
        public string GetPIN() => EnteredPin;
        public string GetEnteredPin() => EnteredPin;
        public string GetPincodeResult() => EnteredPin;
        public string ReturnPassWord() => EnteredPin;
    }
}
