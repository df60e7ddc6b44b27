namespace CertSigning
{
    /// <summary>
    /// The PIN prompt CertSignPlugin shows when no PIN is kept for the key (missing from the part;
    /// it is the shared USB-key prompt, as NorvoBex.frmPassWord is). After ShowDialog, GetReg gives
    /// the PIN the user confirmed ("" if cancelled).
    /// </summary>
    class RegSn : PinDialogs.PinPrompt
    {
        public string GetReg()
        {
            return EnteredPin;
        }
    }
}
