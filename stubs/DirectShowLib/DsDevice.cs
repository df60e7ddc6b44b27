// Stands in for DirectShowLib, the .NET wrapper of Windows DirectShow that 011's camera and
// microphone checks enumerate devices with; it is not served here. This machine has no
// DirectShow capture device: every category lists no device.
using System;

namespace DirectShowLib
{
    /// <summary>The device categories the checks ask for.</summary>
    public static class FilterCategory
    {
        public static readonly Guid AudioInputDevice = new Guid("33D9A762-90C8-11d0-BD43-00A0C911CE86");
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");
    }

    /// <summary>One capture device of a category.</summary>
    public class DsDevice
    {
        /// <summary>The devices of the category: none, as no capture device is plugged in.</summary>
        public static DsDevice[] GetDevicesOfCat(Guid filterCategory)
        {
            return new DsDevice[0];
        }
    }
}
