namespace PinDialogs
{
    /// <summary>The PIN prompt of the JIT VCTK driver.</summary>
    public class PinInputForm : PinPrompt
    {
        public string GetPin() => EnteredPin;
    }
}
