// The maker's dialog (under the obfuscated getter name its caller uses) in which
// CertificateClient.CaDeviceProvider asks for the device key when none is stored for the device;
// the parts do not hold it. It is the PIN prompt of PinDialogs: Vk7me5d1dv answers what was typed
// and confirmed, "" when the prompt was cancelled.
namespace CertificateClient
{
    internal class DeviceKeyDialog : PinDialogs.PinPrompt
    {
        public string Vk7me5d1dv()
        {
            return EnteredPin;
        }
    }
}
