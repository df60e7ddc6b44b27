namespace PasswordPrompt
{
    /// <summary>
    /// The PIN prompt under the name two NorvoBex drivers give it (PasswordPrompt.PasswordDialog,
    /// UKeyProviders' and CaSigning's): the shared prompt, read with GetPassword ("" if cancelled).
    /// </summary>
    public class PasswordDialog : PinDialogs.PinPrompt
    {
        public string GetPassword() => EnteredPin;
    }
}
