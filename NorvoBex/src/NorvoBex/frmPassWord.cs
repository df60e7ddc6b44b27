namespace NorvoBex
{
    /// <summary>
    /// The USB-key password form the readable drivers show (missing from the part; its renamed twin is
    /// PinDialogs.PinDialog). After ShowDialog, passText holds the password the user confirmed ("" if
    /// cancelled) and exit is "exit" when the user cancelled or closed the form.
    /// </summary>
    public class frmPassWord : PinDialogs.PinPrompt
    {
        public string passText => EnteredPin;
    }
}
