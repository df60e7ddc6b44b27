// Stands in for NetcaPkiLib.IDevice, the interface of a USB key found by DeviceSet.GetAllDevice, under
// which one driver (CertificateBridge32.NetcaCertProvider) reads a found key to check its PIN (see
// NetcaPkiLib.cs for the library). No key is plugged in on this machine, so GetAllDevice finds none and
// no device object is ever handed out under this interface; the driver's own "no key" path runs.
namespace NetcaPkiLib
{
    public interface IDevice
    {
        bool VerifyPwd(string password, int type);
    }
}
