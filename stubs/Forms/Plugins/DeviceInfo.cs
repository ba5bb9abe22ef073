// Stand-in for Plugin.DeviceInfo (Xam.Plugin.DeviceInfo, not served): the device's unique id, one
// per run of the device.
using System;

namespace Plugin.DeviceInfo
{
    public class CrossDeviceInfo
    {
        public static CrossDeviceInfo Current { get; } = new CrossDeviceInfo();

        public string Id { get; } = Guid.NewGuid().ToString("N");
    }
}
