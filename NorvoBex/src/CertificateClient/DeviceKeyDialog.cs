// The maker's dialog in which
// CertificateClient.CaDeviceProvider asks for the device key when none is stored for the device;
// the parts do not hold it. It is the PIN prompt of PinDialogs: GetDeviceKey answers what was typed
// and confirmed, "" when the prompt was cancelled.
namespace CertificateClient
{
    internal class DeviceKeyDialog : PinDialogs.PinPrompt
    {
        public string GetDeviceKey()
        {
            return EnteredPin;
        }
    }
}
