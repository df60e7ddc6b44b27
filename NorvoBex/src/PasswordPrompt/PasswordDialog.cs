namespace PasswordPrompt
{
    /// <summary>
    /// The USB-key password prompt the drivers show under this name (missing from the part): the
    /// shared PIN prompt, as CertSelectionForm and LicenseDialog are. After ShowDialog, GetPassword
    /// gives the PIN the user confirmed ("" if cancelled).
    /// </summary>
    class PasswordDialog : PinDialogs.PinDialog
    {
    }
}
