// Stand-in for Plugin.DeviceInfo (the device's identity), which no registry serves here: only the
// members the app calls.
using System;

namespace Plugin.DeviceInfo.Abstractions
{
    public interface IDeviceInfo
    {
        string Id { get; }
    }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static Abstractions.IDeviceInfo Current { get; } = new DeviceInfoImplementation();
    }

    public class DeviceInfoImplementation : Abstractions.IDeviceInfo
    {
        // A stable id for this machine; the setting MELRIREL_ID_PORTABLE gives a known one instead.
        public string Id
        {
            get
            {
                string id = Environment.GetEnvironmentVariable("MELRIREL_ID_PORTABLE");
                return string.IsNullOrEmpty(id) ? Environment.MachineName.ToLowerInvariant() : id;
            }
        }
    }
}
