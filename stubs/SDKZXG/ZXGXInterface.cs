// Stands in for the vendor's network-check SDK SDKZXG (ZXGXInterface), which is not served and
// is not in the parts. App.Network.NetworkCheckRunner hands it a JSON request and reads its
// answer; the SDK's checks and its answer format are the vendor's, so this stand-in says that it
// cannot run, as an uninstalled SDK would.
using System;

namespace SDKZXG
{
    public class ZXGXInterface
    {
        private readonly string request;

        public ZXGXInterface(string request)
        {
            this.request = request;
        }

        public string CheckNetWork()
        {
            throw new NotSupportedException("The SDKZXG network-check SDK is not installed; request not run: " + request);
        }
    }
}
